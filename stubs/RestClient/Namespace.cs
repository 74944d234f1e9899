// Stand-in for the REST client library's JSON helpers (RestClient.Core.JSON). The game's files
// import the namespace but call nothing in it; an assembly shows a namespace only through a type
// in it, so it holds one internal marker.
namespace RestClient.Core.JSON
{
	internal static class NamespaceMarker
	{
	}
}
