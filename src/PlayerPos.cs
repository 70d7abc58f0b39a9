/*
 * On its first Update, moves the player 5 units above a random PSpawnPoint-tagged object and
 * spawns baseObject beside it with a random yaw.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerPos : MonoBehaviour
{
    public GameObject player;
    public GameObject baseObject;
    private GameObject[] playerPos;
    private bool posOnce;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (posOnce == false)
        {
            posOnce = true;

            playerPos = GameObject.FindGameObjectsWithTag("PSpawnPoint");

            // The integer upper bound is exclusive; with no spawn points, indexing the empty array
            // throws.
            int r = Random.Range(0, playerPos.Length);

            var rPos = playerPos[r];

            var controller = player.GetComponent<CharacterController>();
            // The controller is disabled so the directly set position is not overridden by it.
            controller.enabled = false;

            player.transform.position = rPos.transform.position + new Vector3(0, 5, 0);

            controller.enabled = true;

            Instantiate(baseObject, player.transform.position + new Vector3(2, 0.4f, 2), Quaternion.Euler(0, Random.Range(0, 360), 0));

        }
    }
}
