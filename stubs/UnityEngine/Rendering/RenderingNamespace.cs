// Engine stand-in: UnityEngine.Rendering. The game imports the namespace but uses none of its
// types; an assembly shows a namespace only through a type in it, so it holds one internal marker.
namespace UnityEngine.Rendering
{
	internal static class NamespaceMarker
	{
	}
}
