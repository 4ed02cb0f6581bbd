using UnityEngine;

/// <summary>
/// Coin version of ResourceGenerator: the icons of pool index 0 fly to the coins label, and each
/// gives its share back to User.coins when it lands.
/// </summary>
public class CoinGenerator : ResourceGenerator
{
    // Instance of class
    public static CoinGenerator instance;

    // Parent game object
    public GameObject coinParent;

    // Game object for target UI; the header's coins label when not set
    public GameObject coinBar;

    // Method for awaking this class
    private void Awake()
    {
        // Setting instance as this
        instance = this;
    }

    // Coin animation method
    public void AddCoins(int coin_value)
    {
        AddResource(coin_value);
    }

    protected override int PoolIndex { get { return 0; } }

    protected override GameObject Parent { get { return coinParent; } }

    protected override GameObject FindBar()
    {
        if (coinBar == null)
        {
            HeaderMenu header = FindObjectOfType<HeaderMenu>();
            if (header != null && header.coins != null)
                coinBar = header.coins.gameObject;
        }
        return coinBar;
    }

    protected override void Give(int amount)
    {
        User.AddCoins(amount);
    }

    protected override void SetFlag(ResourcesAnimationController controller, bool value)
    {
        controller.IsCoinEnabled = value;
    }
}
