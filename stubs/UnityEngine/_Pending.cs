// Engine stand-in: engine types that are declared here but not written yet (each moves to its own file when it is).
namespace UnityEngine {
public class Physics { }
public class Rigidbody : Component { }
public class Collider : Component { }
public class SphereCollider : Collider { }
public class MeshCollider : Collider { }
public class BoxCollider : Collider { }
public class Collision { }
public class Camera : Behaviour { }
public class Renderer : Component { }
public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }
public class MeshFilter : Component { }
public class Mesh : Object { }
public class Material : Object { }
public class MaterialPropertyBlock { }
public class Shader : Object { }
public class Texture : Object { }
public class Texture2D : Texture { }
public class RenderTexture : Texture { }
public class Sprite : Object { }
public class Animator : Behaviour { }
public class Animation : Behaviour { }
public class AnimationCurve { }
public class ParticleSystem : Component { public struct EmitParams {} }
public class AudioListener : Behaviour { }
public class AudioSource : Behaviour { }
public class AudioClip : Object { }
public class Gyroscope { }
public class Input { }
public class Screen { }
public class ScreenCapture { }
public class SleepTimeout { }
public class RenderSettings { }
public class GL { }
public class Graphics { }
public class Gizmos { }
public class GUI { }
public class GUIStyle { }
public class StaticBatchingUtility { }
public class RemoteSettings { }
public class WWW { }
public class Social { }
public class Light : Behaviour { }
public class LightProbes : Object { }
public struct RaycastHit { }
public struct LayerMask { }
public struct ContactPoint { }
public struct CombineInstance { }
public struct Keyframe { }
public enum ForceMode { }
public enum KeyCode { }
public enum FogMode { }
public enum FilterMode { }
public enum TextureFormat { }
}
namespace UnityEngine.UI {

}
namespace UnityEngine.EventSystems {
}
namespace UnityEngine.Networking {
public class UnityWebRequest { }
public class UnityWebRequestAsyncOperation : UnityEngine.AsyncOperation { }
public class UploadHandlerRaw { }
public class UploadHandler { }
public class DownloadHandlerBuffer { }
public class DownloadHandler { }
}
namespace UnityEngine.Audio {
public class AudioMixer : UnityEngine.Object { }
}
namespace UnityEngine.Video {
public class VideoPlayer : UnityEngine.Behaviour { }
public class VideoClip : UnityEngine.Object { }
public enum VideoSource { }
}
namespace UnityEngine.Rendering {
public enum ShadowCastingMode { }
public enum ReflectionProbeUsage { }
public enum LightProbeUsage { }
}
namespace UnityEngine.Assertions {
public class Assert { }
}
namespace UnityEngine.SocialPlatforms {
public interface IAchievement { }
public interface ILeaderboard { }
public interface IUserProfile { }
public interface ILocalUser : IUserProfile { }
public interface IScore { }
public enum UserScope { }
public enum TimeScope { }
public struct Range { }
}
