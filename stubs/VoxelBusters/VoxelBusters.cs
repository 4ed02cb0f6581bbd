// Stand-in for VoxelBusters Native Plugins (the device's store page): prints what it is asked to open.
namespace VoxelBusters.NativePlugins
{
    /// <summary>
    /// Fixed store ID; OpenStoreLink logs, unlike the plugin, which opens the store page.
    /// </summary>
    public class ApplicationSettings
    {
        public string StoreIdentifier { get { return "standin.store.id"; } }
    }

    public static class NPSettings
    {
        static readonly ApplicationSettings application = new ApplicationSettings();
        public static ApplicationSettings Application { get { return application; } }
    }

    public class Utility
    {
        public void OpenStoreLink(string applicationID)
        {
            UnityEngine.Debug.Log("OpenStoreLink: " + applicationID);
        }
    }
}

public static class NPBinding
{
    static readonly VoxelBusters.NativePlugins.Utility utility = new VoxelBusters.NativePlugins.Utility();
    public static VoxelBusters.NativePlugins.Utility Utility { get { return utility; } }
}
