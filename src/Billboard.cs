/*
 * Each LateUpdate turns this object so its forward axis points at the level's main camera with
 * world up kept up, doing nothing while the level or camera is missing.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {

	// Update is called once per frame
	void LateUpdate () {
        if (LevelManager.Instance && LevelManager.Instance.MainCamera)
        {
            Vector3 pos = LevelManager.Instance.MainCamera.transform.position - transform.position;
            transform.rotation = Quaternion.LookRotation(pos, Vector3.up);

        }
	}
}
