/*
 * Enables this object's BoxCollider only while the player is within activateDistance, checked
 * every frame. isActive records the current state, so the collider is switched only when the
 * distance crosses that threshold.
 */
using UnityEngine;

public class WallObj : MonoBehaviour
{
    public Transform player;
    public float activateDistance = 20f; 

    private BoxCollider boxC;
    private bool isActive = false;

    void Start()
    {
        boxC = GetComponent<BoxCollider>();
        boxC.enabled = false; 
    }

    void Update()
    {
        float distance = Vector3.Distance(player.position, transform.position);

        if (!isActive && distance <= activateDistance)
        {
            boxC.enabled = true;
            isActive = true; 
        }
        else if (isActive && distance > activateDistance)
        {
            boxC.enabled = false; 
            isActive = false; 
        }
    }
}
