/*
 * Hides the mouse cursor and loads the Title scene six seconds after start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Logo : MonoBehaviour
{
    void Start()
    {
        Cursor.visible = false;
        Invoke("ToTitle", 6f);
    }

    void Update()
    {
        
    }

    void ToTitle()
    {
        SceneManager.LoadScene("Title");
    }
}
