/*
 * On Awake, statically batches this object's children, or the listed objects under this object as
 * root when a list is assigned.
 */
using UnityEngine;

public class Batch : MonoBehaviour
{
    [SerializeField]
    private GameObject[] batchChildren;

    void Awake()
    {
        if (this.batchChildren == null)
        {
            StaticBatchingUtility.Combine(this.gameObject);
        }
        else
        {
            StaticBatchingUtility.Combine(this.batchChildren, this.gameObject);
        }
    }
}
