using UnityEngine;

public class Tower : MonoBehaviour
{
    // The tower's pivot is at its foot, so its height is its y scale.
    public float stepHeight = 5f;

    public void GrowOnce()
    {
        transform.localScale += new Vector3(0, stepHeight, 0);
    }
}
