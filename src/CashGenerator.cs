using UnityEngine;

/// <summary>
/// Cash version of ResourceGenerator: the icons of pool index 1 fly to the cash label, and each
/// gives its share back to User.cash when it lands.
/// </summary>
public class CashGenerator : ResourceGenerator
{
    // Instance of class
    public static CashGenerator instance;

    // Parent game object
    public GameObject cashParent;

    // Game object for target UI; the header's cash label when not set
    public GameObject cashBar;

    // Method for awaking this class
    private void Awake()
    {
        // Setting instance as this
        instance = this;
    }

    // Cash animation method
    public void AddCash(int cash_value)
    {
        AddResource(cash_value);
    }

    protected override int PoolIndex { get { return 1; } }

    protected override GameObject Parent { get { return cashParent; } }

    protected override GameObject FindBar()
    {
        if (cashBar == null)
        {
            HeaderMenu header = FindObjectOfType<HeaderMenu>();
            if (header != null && header.cash != null)
                cashBar = header.cash.gameObject;
        }
        return cashBar;
    }

    protected override void Give(int amount)
    {
        User.AddCash(amount);
    }

    protected override void SetFlag(ResourcesAnimationController controller, bool value)
    {
        controller.IsCashEnabled = value;
    }
}
