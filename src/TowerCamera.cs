using UnityEngine;

public class TowerCamera : MonoBehaviour
{
    public Transform tower;
    public float riseSpeed = 10f;
    private bool following;

    public void StartFollow()
    {
        // The camera starts level with the tower's foot and keeps its own x and z.
        Vector3 pos = transform.position;
        pos.y = tower.position.y;
        transform.position = pos;
        following = true;
    }

    void Update()
    {
        if (!following)
        {
            return;
        }

        transform.position += Vector3.up * riseSpeed * Time.deltaTime;

        // The top is the foot plus the tower's height. following is cleared first, so the call is made once.
        if (transform.position.y >= tower.position.y + tower.localScale.y)
        {
            following = false;
            GameObject.Find("GameManager").GetComponent<GameManager>().OnCameraReachedTop();
        }
    }
}
