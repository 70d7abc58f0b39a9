/*
 * Each frame copies GameManager's GameStart flag; on trigger contact it destroys objects tagged
 * Mushroom or Console, and destroys itself on touching the Player before the game has started.
 */
using UnityEngine;

public class Mushroom : MonoBehaviour
{
    private GameObject gameManager;
    private GameManager manager;
    private bool gameStart;
    void Start()
    {
        gameManager = GameObject.Find("GameManager");
        manager = gameManager.GetComponent<GameManager>();
    }

    void Update()
    {
        gameStart = manager.GameStart();
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Mushroom")
        {
            Destroy(other.gameObject);
        }

        if (other.gameObject.tag == "Player" && !gameStart)
        {
            Destroy(gameObject);
        }

        if (other.gameObject.tag == "Console")
        {
            Destroy(other.gameObject);
        }
    }
}
