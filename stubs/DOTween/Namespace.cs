// Stand-in for the tween library (DG.Tweening). The game's UIParticleMoveToPlayer imports the
// namespace but calls nothing in it; an assembly shows a namespace only through a type in it, so
// it holds one internal marker.
namespace DG.Tweening
{
	internal static class NamespaceMarker
	{
	}
}
