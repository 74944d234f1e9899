using UnityEngine;

/// <summary>
/// Where a character holds on to this ride: the pose it takes and the points its hands and feet
/// are pinned to. The character reads it in InitIK.
/// </summary>
public class RideIKController : MonoBehaviour
{
	public CharacterPose Pose = CharacterPose.Idle;

	public Transform LeftHand;
	public Transform RightHand;
	public Transform LeftFoot;
	public Transform RightFoot;
}
