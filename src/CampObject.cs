using UnityEngine;

public class CampObject : MonoBehaviour
{
    int campNumber = 0;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void CampNumberIn(int num)
    {
        // Until this is called, CampNumberReturn gives 0.
        campNumber= num;
    }

    public int CampNumberReturn()
    {
        return campNumber;
    }
}
