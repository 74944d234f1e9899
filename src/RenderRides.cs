/*
 * Frames and captures each ride prefab in turn. A coroutine spawns the ride, clears its following
 * camera and fits one bounding box over its renderers. It then moves Pivot to the box centre and
 * pulls Camera back so the box fills the view, saves a PNG and destroys the ride.
 */
using System.Collections;
using System.IO;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public sealed class RenderRides : MonoBehaviour
{
    [SerializeField] private GameObject[] Rides;
    [SerializeField] private Transform Pivot;
    [SerializeField] private Camera Camera;

    private void Start()
    {
        StartCoroutine(Render());
    }

    private IEnumerator Render()
    {
        for (int i = 0; i < Rides.Length; i++)
        {
            GameObject newRide = Instantiate(Rides[i]);
            MeshRenderer[] renderers = newRide.GetComponentsInChildren<MeshRenderer>();
            SkinnedMeshRenderer[] skinnedMeshRenderers = newRide.GetComponentsInChildren<SkinnedMeshRenderer>();
            Ride rideComponent = newRide.GetComponent<Ride>();
            // Prefabs without a Ride component are logged and skipped, with no screenshot.
            if (rideComponent == null)
            {
                Debug.LogError(string.Format("Ńo ride component was foound in this ride! "));
                Destroy(newRide);
                continue;
            }

            rideComponent.FollowingCamera = null;
            
            // Static mesh renderers take priority, and skinned ones are used only when no
            // MeshRenderer exists. With neither, the default empty bounds at the origin give a
            // radius of zero.
            Bounds newBounds = new Bounds();
            if (renderers.Length > 0)
            {
                newBounds = renderers[0].bounds;
                for (int r = 1; r < renderers.Length; r++)
                {
                    newBounds.Encapsulate(renderers[r].bounds);
                }
            }

            else if (skinnedMeshRenderers.Length > 0)
            {
                newBounds = skinnedMeshRenderers[0].bounds;
                for (int r = 1; r < skinnedMeshRenderers.Length; r++)
                {
                    newBounds.Encapsulate(skinnedMeshRenderers[r].bounds);
                }
            }

            float radius = newBounds.extents.magnitude;
            Pivot.position = newBounds.center;
            // The distance is the bounding radius divided by half the vertical field of view in
            // radians; for a 60 degree view and a radius of 2 that is 2 / 0.524, about 3.82 units
            // back.
            Camera.transform.localPosition = Vector3.back * radius / ((Mathf.Deg2Rad * Camera.fieldOfView)/2);
            // Lets the new camera placement render for a while before the capture.
            yield return CoroutineUtil.WaitForSeconds(.5f);
            MakeSnapShot(Rides[i].name);
            yield return CoroutineUtil.WaitForSeconds(0.1f);
            Destroy(newRide);
        }
    }

    private void MakeSnapShot(string name)
    {
        string screenshotPath = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        ScreenCapture.CaptureScreenshot(screenshotPath, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", screenshotPath);
    }
}
