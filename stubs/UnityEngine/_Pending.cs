// Engine stand-in: engine types that are declared here but not written yet (each moves to its own file when it is).
namespace UnityEngine {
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
public class ParticleSystem : Component { public struct EmitParams {} }
public class AudioListener : Behaviour { }
public class AudioSource : Behaviour { }
public class AudioClip : Object { }
public class ScreenCapture { }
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
public class CanvasGroup : Behaviour { }
public class LightProbes : Object { }
public struct CombineInstance { }
public enum FogMode { }
public enum FilterMode { }
public enum TextureFormat { }
}
namespace UnityEngine.UI {
public class Graphic : UnityEngine.EventSystems.UIBehaviour { public virtual bool Raycast(Vector2 sp, Camera c){return true;} protected virtual void OnPopulateMesh(VertexHelper vh){} }
public class MaskableGraphic : Graphic { }
public class Text : MaskableGraphic { }
public class Image : MaskableGraphic { }
public class RawImage : MaskableGraphic { }
public class Selectable : UnityEngine.MonoBehaviour { }
public class Button : Selectable { }
public class Slider : Selectable { }
public class Toggle : Selectable { }
public class InputField : Selectable { }
public class ScrollRect : UnityEngine.MonoBehaviour { }
public class LayoutElement : UnityEngine.MonoBehaviour { }
public class HorizontalLayoutGroup : UnityEngine.MonoBehaviour { }
public class VerticalLayoutGroup : UnityEngine.MonoBehaviour { }
public class GridLayoutGroup : UnityEngine.MonoBehaviour { }
public class Canvas : UnityEngine.Behaviour { }

public abstract class BaseMeshEffect : UnityEngine.EventSystems.UIBehaviour { public abstract void ModifyMesh(VertexHelper vh); }
public class VertexHelper { }
public class Shadow : BaseMeshEffect { public override void ModifyMesh(VertexHelper v){} }
public class Outline : Shadow { }
public class Mask : UnityEngine.MonoBehaviour { }
public struct UIVertex { }
}
namespace UnityEngine.EventSystems {
public class BaseEventData { }
public class PointerEventData : BaseEventData { }
public class AxisEventData : BaseEventData { }
public class EventSystem : UnityEngine.MonoBehaviour { }
public class UIBehaviour : UnityEngine.MonoBehaviour { protected virtual void Awake(){} protected virtual void Start(){} protected virtual void OnEnable(){} protected virtual void OnDisable(){} }
public interface IPointerClickHandler { }
public interface IPointerDownHandler { }
public interface IPointerUpHandler { }
public interface IPointerEnterHandler { }
public interface IPointerExitHandler { }
public interface IDragHandler { }
public interface IBeginDragHandler { }
public interface IEndDragHandler { }
public interface IScrollHandler { }
public interface ISelectHandler { }
public interface IDeselectHandler { }
public interface IMoveHandler { }
public interface ISubmitHandler { }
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
