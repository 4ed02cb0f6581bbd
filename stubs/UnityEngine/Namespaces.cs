// Stands in for the Unity engine (plain, no rendering): namespaces that src only imports.
namespace UnityEngine.Networking
{
    /// <summary>Only there so the namespace exists; src's HTTP goes through UnityEngine.WWW.</summary>
    internal static class NetworkingNamespace { }
}

namespace UnityEditor
{
    /// <summary>Only there so the namespace exists (imported under UNITY_EDITOR).</summary>
    internal static class EditorNamespace { }
}
