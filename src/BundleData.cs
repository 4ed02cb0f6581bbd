using UnityEngine;

/// <summary>
/// Plain data holder; Config.bundles maps an int key to these.
/// </summary>
public class BundleData {
    public string name;
    public int version;
    public string family;

    public BundleData() {
    }
}
