using UnityEngine;

public class BossHead : MonoBehaviour
{
    public GameObject rooter;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void HitHead(Vector3 pos, GameObject obj)
    {
        // rooter must be assigned and carry EnemyA4; the head only relays the hit.
        rooter.GetComponent<EnemyA4>().EnemyHit2(pos, obj);
    }
}
