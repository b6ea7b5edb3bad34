//Namespaces the scripts import but take nothing from.
namespace CC
{
	internal static class NamespaceCC
	{
	}
}

namespace MNImagePlayer
{
	internal static class NamespaceMNImagePlayer
	{
	}
}

namespace Widget
{
	internal static class NamespaceWidget
	{
	}
}
