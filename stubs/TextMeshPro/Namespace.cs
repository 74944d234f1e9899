// Stand-in for the text library (TMPro, TextMeshPro). The game's LevelEditor imports the
// namespace but calls nothing in it; an assembly shows a namespace only through a type in it, so
// it holds one internal marker.
namespace TMPro
{
	internal static class NamespaceMarker
	{
	}
}
