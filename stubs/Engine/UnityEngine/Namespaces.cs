// Stand-in for the UnityEngine.UI and UnityEngine.EventSystems namespaces, which src/ names in using lines
// but uses nothing from.
namespace UnityEngine.UI { internal static class Namespace { } }
namespace UnityEngine.EventSystems { internal static class Namespace { } }
