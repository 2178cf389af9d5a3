// Namespaces that other parts import without using any type of them yet. A using directive needs
// its namespace to exist, so each gets this empty marker until real types live there.
namespace DataModel.Extensions { internal static class NamespaceMarker { } }
namespace DataModel.Helpers { internal static class NamespaceMarker { } }
namespace DataModel.Model.Documents { internal static class NamespaceMarker { } }
namespace DataModel.Model.Settings { internal static class NamespaceMarker { } }
namespace DataModel.Results { internal static class NamespaceMarker { } }
namespace DataModel.ViewModels { internal static class NamespaceMarker { } }
namespace mobileControl.Server { internal static class NamespaceMarker { } }
namespace MobileControlLib { internal static class NamespaceMarker { } }
