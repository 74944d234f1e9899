/*
 * Connects the ghost's trigger collider to GhostPlayer. GhostPlayer enables the collider when the
 * ghost finishes and reads its state to cut the break animation short, and the first
 * PhysicalPlayer to enter it disables it and starts a death animation.
 */
using UnityEngine;

public class GhostPlayerTrigger : MonoBehaviour
{
    [SerializeField] Collider ghostCollider;
    [SerializeField] GhostPlayer ghostPlayer;
    
    void OnTriggerEnter(Collider other)
    {
        if (!GetColliderState())
        {
            return;
        }
        
        PhysicalPlayer player = other.GetComponent<PhysicalPlayer>();
        // Unity's bool conversion is false for a missing or destroyed component, so colliders
        // without a PhysicalPlayer are ignored.
        if (!(bool)player)
        {
            return;
        }
        
        // Disabled before the death starts, so repeated contacts cannot trigger it again and the
        // running break animation stops on its next step.
        SetCollider(false);
        ghostPlayer.TriggerDeath();
    }

    public void SetCollider(bool state)
    {
        ghostCollider.enabled = state;
    }

    public bool GetColliderState()
    {
        return ghostCollider.enabled;
    }

    public void SetLayer(int mask)
    {
        ghostCollider.gameObject.layer = mask;
    }
}
