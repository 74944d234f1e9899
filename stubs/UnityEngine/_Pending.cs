// Engine stand-in: engine types that are declared here but not written yet (each moves to its own file when it is).
namespace UnityEngine {
public class LightProbes : Object { }
}
namespace UnityEngine.UI {

}
namespace UnityEngine.EventSystems {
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
