/*
 * Start and Update are empty, so this component adds no behavior.
 */
using UnityEngine;

public class Memory : MonoBehaviour
{

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
