// PUN client stand-in: PUN's small helpers that src calls (SceneManagerHelper, GameObjectExtensions,
// the AlmostEquals extensions) and the import-only namespace Extensions.
// PUN keeps AlmostEquals in a global static class named Extensions, which would clash with
// `using Extensions;` in Services.cs, so here they live in PhotonExtensions.
using UnityEngine;

public static class SceneManagerHelper
{
    public static string ActiveSceneName
    {
        get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
    }
}

public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}

public static class PhotonExtensions
{
    public static bool AlmostEquals(this Vector3 target, Vector3 second, float sqrMagnitudePrecision)
    {
        float dx = target.x - second.x, dy = target.y - second.y, dz = target.z - second.z;
        return dx * dx + dy * dy + dz * dz < sqrMagnitudePrecision;
    }

    public static bool AlmostEquals(this float target, float second, float floatDiff)
    {
        return System.Math.Abs(target - second) < floatDiff;
    }
}

namespace Extensions
{
    // Only here so that `using Extensions;` compiles.
    internal static class PunExtensionsNamespace
    {
    }
}
