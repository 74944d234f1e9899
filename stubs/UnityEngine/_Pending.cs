// Engine stand-in: engine types that are declared here but not written yet (each moves to its own file when it is).
namespace UnityEngine {
public class CanvasGroup : Behaviour { }
public class LightProbes : Object { }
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
}
namespace UnityEngine.Audio {
}
namespace UnityEngine.Video {
}
namespace UnityEngine.Rendering {
}
namespace UnityEngine.Assertions {
}
namespace UnityEngine.SocialPlatforms {
}
