/*
 * Spins the object about its local Z axis at 15 degrees per second.
 */
using UnityEngine;
public class JustRotate : MonoBehaviour
{
    void Update()
    {
        transform.Rotate(Vector3.forward * 15 * Time.deltaTime);
    }
}
