// Namespaces of the launcher framework that the launcher imports without using a type from them.
namespace Nokia.CareSuite.Framework.Services { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.Framework.Resources { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.Framework.Platform { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.Framework.Controller { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.Framework.AssemblyScanning { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.WinForms { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.WinForms.Services { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.WinForms.Extensions { internal static class NamespaceMarker { } }
namespace Nokia.CareSuite.SystemInformationProvider { internal static class NamespaceMarker { } }
