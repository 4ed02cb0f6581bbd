/// <summary>
/// Describes a goalkeeper by name, defense and id, where the defense is either given directly or
/// derived from level-scaled config values.
/// </summary>
public class KeeperData {

    public string keeperName;
    public int defense;
    public int id;

    public KeeperData() {
        keeperName = "Casillas";
        if (RemotePlayer.lvl <= 0)
            RemotePlayer.lvl = User.userLevel;
        if (Config.keeperIncrementHealth <= 0) {
            Config.keeperIncrementHealth = 1;
        }
        // For example, base 100 with increment 10 at level 3 gives 130; this constructor also
        // fills RemotePlayer.lvl and raises a zero increment in Config itself to 1.
        defense = Config.keeperBaseHealth + (Config.keeperIncrementHealth * RemotePlayer.lvl);
        id = 5;
    }

    public KeeperData(int idKeeper, string name, int defenseKeeper) {
        keeperName = name;
        defense = defenseKeeper;
        id = idKeeper;
    }

    public KeeperData(SimpleJSON.JSONNode node) {
        keeperName = "Casillas";
        if (User.userLevel == 0)
            User.CalculateLvl();
        defense = Config.keeperBaseHealth + (Config.keeperIncrementHealth * User.userLevel);
        id = KeeperSelectorManager.GetSelectedKeeper();
    }


}
