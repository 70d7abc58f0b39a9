using UnityEngine;
using UnityEngine.SceneManagement;

public class Title3 : MonoBehaviour
{
    // Read by GameManager.Start: false starts a new game, true continues from the save.
    public static bool modeSelect;
    public AudioClip buttonSound;
    private AudioSource audioSource;
    private bool buttonOnce;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Update()
    {
        // buttonOnce keeps a second press from choosing again while the scene changes.
        if (Input.GetKeyDown(KeyCode.Joystick1Button0) && !buttonOnce)
        {
            ModeSet(false);
        }

        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && !buttonOnce)
        {
            ModeSet(true);
        }
    }

    void ModeSet(bool mode)
    {
        buttonOnce = true;
        modeSelect = mode;
        audioSource.PlayOneShot(buttonSound);
        SceneManager.LoadScene("Info");
    }
}
