// Stands in for the Fuse SDK's Flurry namespaces: src/ only imports them and uses none of their
// types, so each exists here with one internal marker.
namespace FuseSDK.External.Flurry.Android
{
	static class NamespaceMarker
	{
	}
}

namespace FuseSDK.External.Flurry.iOS
{
	static class NamespaceMarker
	{
	}
}
