// Namespaces that other parts import but use nothing from yet; a namespace exists for them only
// with a type in it.
namespace General.Impl
{
    internal static class NamespaceMarker
    {
    }
}

namespace General.Print
{
    internal static class NamespaceMarker
    {
    }
}
