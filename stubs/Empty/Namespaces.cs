// Stand-in for the namespaces that the game's files import but never use (DOTween, LightJson, LitJson, MiniJSON, Facebook,
// Anti-Cheat Toolkit, VoxelBusters.Utility, Unity's Networking/Rendering/Video). A namespace exists in a referenced
// assembly only through a type, so each holds one internal marker that nothing uses.
namespace DG.Tweening { internal static class NamespaceMarker { } }
namespace DG.Tweening.Core { internal static class NamespaceMarker { } }
namespace DG.Tweening.Plugins.Options { internal static class NamespaceMarker { } }
namespace LightJson { internal static class NamespaceMarker { } }
namespace LitJson { internal static class NamespaceMarker { } }
namespace MiniJSON { internal static class NamespaceMarker { } }
namespace Facebook.Unity { internal static class NamespaceMarker { } }
namespace CodeStage.AntiCheat.Storage { internal static class NamespaceMarker { } }
namespace VoxelBusters.Utility { internal static class NamespaceMarker { } }
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
namespace UnityEngine.Video { internal static class NamespaceMarker { } }
