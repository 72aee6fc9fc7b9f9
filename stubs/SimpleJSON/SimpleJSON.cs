// Stands in for the SimpleJSON library: src/ only imports its namespace and uses none of its types,
// so the namespace exists here with one internal marker.
namespace SimpleJSON
{
	static class NamespaceMarker
	{
	}
}
