/*
 * Needs a collider on the same object; its trigger-enter handler takes no action.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class BetterRideTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider other) {
	}
}
