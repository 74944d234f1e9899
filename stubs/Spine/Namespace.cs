// Stand-in for the skeleton animation runtime (Spine.Unity). The game's files import the
// namespace for the pack preview's animation but call nothing in it; an assembly shows a
// namespace only through a type in it, so it holds one internal marker.
namespace Spine.Unity
{
	internal static class NamespaceMarker
	{
	}
}
