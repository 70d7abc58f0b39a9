/*
 * Runs an instructions screen: each frame it shows either the English or the Japanese panels,
 * switches language on controller button 1 and loads the Main scene on button 0. buttonOnce blocks
 * further presses until ButtonDelay clears it 0.6 s after a language switch; the scene load does
 * not clear it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Info : MonoBehaviour
{
    public AudioClip buttonSound;
    private AudioSource audioSouce;
    private bool buttonOnce;
    /// <summary>
    /// Both arrays need at least three entries, and just the first three of each are switched every
    /// frame.
    /// </summary>
    public GameObject[] englishInfo;
    public GameObject[] japaneseInfo;
    private bool language;

    void Start()
    {
        audioSouce = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Joystick1Button0) && !buttonOnce)
        {
            buttonOnce = true;
            audioSouce.PlayOneShot(buttonSound);
            SceneManager.LoadScene("Main");
        }

        if (language == false)
        {
            englishInfo[0].SetActive(true);
            englishInfo[1].SetActive(true);
            englishInfo[2].SetActive(true);

            japaneseInfo[0].SetActive(false);
            japaneseInfo[1].SetActive(false);
            japaneseInfo[2].SetActive(false);
        }
        else
        {
            englishInfo[0].SetActive(false);
            englishInfo[1].SetActive(false);
            englishInfo[2].SetActive(false);

            japaneseInfo[0].SetActive(true);
            japaneseInfo[1].SetActive(true);
            japaneseInfo[2].SetActive(true);
        }

        // This branch sets buttonOnce, so the next branch cannot fire in the same frame and flip
        // the language straight back.
        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && !buttonOnce && language == false)
        {
            buttonOnce = true;
            audioSouce.PlayOneShot(buttonSound);
            language = true;
            Invoke("ButtonDelay", 0.6f);
        }

        if (Input.GetKeyDown(KeyCode.Joystick1Button1) && !buttonOnce && language == true)
        {
            buttonOnce = true;
            audioSouce.PlayOneShot(buttonSound);
            language = false;
            Invoke("ButtonDelay", 0.6f);
        }
    }

    void ButtonDelay()
    {
        buttonOnce = false;
    }
}
