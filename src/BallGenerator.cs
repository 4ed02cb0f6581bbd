using UnityEngine;

/// <summary>
/// Ball version of ResourceGenerator, for the goals scored in a match. The goal box the server sent
/// already counts them; the icons of pool index 4 fly to the goal box, and each gives its share back
/// when it lands (User.AddBall raises GoalBoxUpdated, which moves the goal box's bar).
/// </summary>
public class BallGenerator : ResourceGenerator
{
    // Instance of class
    public static BallGenerator instance;

    // Parent game object
    public GameObject ballParent;

    // Game object for target UI; the goal box when not set
    public GameObject ballBar;

    // Method for awaking this class
    private void Awake()
    {
        // Setting instance as this
        instance = this;
    }

    // Ball animation method
    public void AddBall(int ball_value)
    {
        AddResource(ball_value);
    }

    protected override int PoolIndex { get { return 4; } }

    protected override GameObject Parent { get { return ballParent; } }

    protected override GameObject FindBar()
    {
        if (ballBar == null)
        {
            GoalBoxController goalBox = FindObjectOfType<GoalBoxController>();
            if (goalBox != null)
                ballBar = goalBox.gameObject;
        }
        return ballBar;
    }

    protected override void Give(int amount)
    {
        User.AddBall(amount);
    }

    protected override void SetFlag(ResourcesAnimationController controller, bool value)
    {
        controller.IsBallEnabled = value;
    }
}
