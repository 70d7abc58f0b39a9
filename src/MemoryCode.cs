/*
 * Runs a memory lock: on enable it picks a random five-step code of button indices, shows the
 * buttons' labels briefly, then hides them behind question marks. The player moves a highlight
 * with the horizontal axis and enters the highlighted button with controller button 0. After five
 * entries CheckCode compares them in order, shows ACCESS GRANTED or ACCESS DENIED, and two seconds
 * later passes the outcome to GameManager through ConsoleOff.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MemoryCode : MonoBehaviour
{
    public Button[] buttons;
    public TextMeshProUGUI displayText;
    public TextMeshProUGUI feedbackText;
    public AudioClip buttonSound;
    public AudioClip codeSound;

    private AudioSource audioSource;
    private GameObject gameManager;
    private GameManager manager;
    private List<int> memoryCode = new List<int>();
    private List<int> playerInput = new List<int>();
    private int inputIndex = 0;
    private int selectedIndex = 0;
    private float inputCooldown = 0.2f;
    private float lastInputTime = 0f;
    private bool success;

    void OnEnable()
    {
        // Without buttons and both texts the method returns before any setup, so no code is
        // generated.
        if (buttons.Length == 0 || displayText == null || feedbackText == null)
        {
            Debug.LogWarning("MemoryCodeGame: UIが未設定。スクリプトをスキップします。");
            return;
        }

        audioSource = GetComponent<AudioSource>();
        // Needs an object named GameManager carrying a GameManager component in the scene.
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();

        GenerateMemoryCode();
        UpdateButtonHighlight();

        // コントローラーで操作しやすくする
        buttons[0].Select();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(buttons[0].gameObject);
    }

    void Update()
    {
        HandleControllerInput();
    }

    void GenerateMemoryCode()
    {
        memoryCode.Clear();
        playerInput.Clear();
        inputIndex = 0;

        for (int i = 0; i < 5; i++)
        {
            // Random.Range with int arguments excludes the upper bound, so each entry is a valid
            // button index; entries can repeat.
            int rand = Random.Range(0, buttons.Length);
            memoryCode.Add(rand);
        }
        audioSource.PlayOneShot(codeSound);

        displayText.text = GetCodeAsString(memoryCode);
        feedbackText.text = "";

        if (gameObject.activeSelf)
            StartCoroutine(ShowCodeBriefly());
    }

    /// <summary>
    /// Joins the label text of each button in code order to form the shown code.
    /// </summary>
    string GetCodeAsString(List<int> code)
    {
        string result = "";
        foreach (int index in code)
            result += buttons[index].GetComponentInChildren<TextMeshProUGUI>().text;

        return result;
    }

    System.Collections.IEnumerator ShowCodeBriefly()
    {
        displayText.text = GetCodeAsString(memoryCode);
        // The code stays visible for a random 0.8 to 1.7 seconds before five question marks
        // replace it.
        yield return new WaitForSeconds(Random.Range(0.8f, 1.7f));
        displayText.text = "?????";
    }

    public void OnButtonPress(int index)
    {
        audioSource.PlayOneShot(buttonSound);
        playerInput.Add(index);
        inputIndex++;

        // The check runs once the input count reaches the code length, and the inputs start
        // afresh, so a later press is not checked against the same five.
        if (inputIndex >= memoryCode.Count)
        {
            CheckCode();
            playerInput.Clear();
            inputIndex = 0;
        }
    }

    void CheckCode()
    {
        bool success = true;

        // playerInput holds at least memoryCode.Count entries here, because OnButtonPress calls
        // this only once that many presses are in.
        for (int i = 0; i < memoryCode.Count; i++)
        {
            if (memoryCode[i] != playerInput[i])
            {
                success = false;
                feedbackText.text = "ACCESS DENIED";
                break;
            }
        }

        if (success)
        {
            feedbackText.text = "ACCESS GRANTED";
            // Success and Success2 are called by name through Invoke, leaving two seconds to read
            // the message before ConsoleOff gets true or false.
            Invoke("Success", 2f);
        }
        else
        {
            feedbackText.text = "ACCESS DENIED";
            Invoke("Success2", 2f);
        }
    }

    void Success()
    {
        manager.ConsoleOff(true);
    }

    void Success2()
    {
        manager.ConsoleOff(false);
    }

/* ここからコントローラー用 */
    void HandleControllerInput()
    {
        float xInput = Input.GetAxis("Horizontal");

        // A stick move counts only past half deflection and at most once per 0.2 s, timed with
        // Time.time.
        if (Time.time - lastInputTime > inputCooldown)
        {
            if (xInput > 0.5f)
            {
                MoveSelection(1);
                lastInputTime = Time.time;
            }
            else if (xInput < -0.5f)
            {
                MoveSelection(-1);
                lastInputTime = Time.time;
            }
        }

        if (Input.GetKeyDown(KeyCode.Joystick1Button0))
        {
            if (selectedIndex >= 0 && selectedIndex < buttons.Length)
            {
                OnButtonPress(selectedIndex);
            }
            else
            {
                Debug.LogError("選択インデックスが不正: " + selectedIndex);
            }
        }
    }

    void MoveSelection(int delta)
    {
        selectedIndex = Mathf.Clamp(selectedIndex + delta, 0, buttons.Length - 1);
        UpdateButtonHighlight();

    }

    void UpdateButtonHighlight()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            // ColorBlock is a struct, so it is copied, changed and assigned back; the selected
            // button turns cyan and the others white.
            ColorBlock cb = buttons[i].colors;
            cb.normalColor = (i == selectedIndex) ? Color.cyan : Color.white;
            buttons[i].colors = cb;
        }
    }
}
