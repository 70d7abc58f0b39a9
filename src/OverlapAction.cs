/*
 * Forwards a trigger entry to the assigned SupplyDrop's OverlapEvent once for each listed tag that
 * matches the entering collider's tag.
 */
using UnityEngine;

public class OverlapAction : MonoBehaviour
{
    [Header("Supply Drop")]
    public SupplyDrop supplyDrop;
    public string[] overlapTags;

    private void OnTriggerEnter(Collider other)
    {
        for (int i = 0; i < overlapTags.Length; i++)
        {
            if (other.tag == overlapTags[i])
            {
                supplyDrop.OverlapEvent();
            }
        }
    }
}
