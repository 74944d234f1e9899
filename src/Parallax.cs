using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Parallax : MonoBehaviour
{
    public static bool Active;

    [SerializeField] private Camera cameraComponent = null;
    [SerializeField] private float distance = 10.0f;
    [SerializeField] private float strength = 0.5f;
    [SerializeField] private float halfTime = 2;

    private Gyroscope gyro;
    private Vector3 normal;

    void Awake()
    {
        //  used to set the require camera component automatically.
        if (cameraComponent == null)
        {
            cameraComponent = GetComponent<Camera>();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void OnEnable()
    {
        normal = Vector3.forward;

        gyro = Input.gyro;
        if (gyro == null)
            return;
        gyro.enabled = true;
        gyro.updateInterval = 0.05f;
    }

    void OnDisable()
    {
        if (gyro == null)
            return;
        gyro.enabled = false;
    }

    void Update()
    {
        if (!Active)
            return;
        if (gyro == null)
            return;
        if (!gyro.enabled)
            return;

        var rotation = gyro.rotationRate;
        var unbiased = gyro.rotationRateUnbiased;

        var rotvec = unbiased * Time.deltaTime;
        float len = rotvec.magnitude;

        if (len != 0.0f)
        {
            Vector3 axis = rotvec / len * Mathf.Sin(len / 2);
            float scalar = Mathf.Cos(len / 2);

            var rot = new Quaternion(axis.x, axis.y, axis.z, scalar);

            var tmp = rot * Vector3.forward;

            normal.x = normal.x + tmp.x / tmp.z * strength;
            normal.y = normal.y + tmp.y / tmp.z * strength;
        }

        normal = Vector3.Lerp(Vector3.forward, normal, Mathf.Exp(-Time.deltaTime / halfTime));

        cameraComponent.ResetProjectionMatrix();
        var projection = cameraComponent.projectionMatrix;

        projection.m02 = normal.x * projection.m00;
        projection.m12 = normal.y * projection.m11;

        projection.m02 = Mathf.Clamp(projection.m02, -1f, 1f);
        projection.m12 = Mathf.Clamp(projection.m12, -1f, 1f);

        normal.x = projection.m02 / projection.m00;
        normal.y = projection.m12 / projection.m11;

        cameraComponent.projectionMatrix = projection;

        transform.localPosition = new Vector3(-projection.m02 / projection.m00, -projection.m12 / projection.m11, 0) * distance;
    }
}
