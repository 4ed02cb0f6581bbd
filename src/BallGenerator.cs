using UnityEngine;
using System.Collections;

/// <summary>
/// Ball version of the experience flow, for the goals scored in a match. The goal box the server
/// sent already counts them, so AddBall takes them off and each icon of pool index 4 gives its
/// share back when it reaches the goal box (User.AddBall raises GoalBoxUpdated, which moves the goal
/// box's bar). Balls whose icon cannot fly are given back at once, and balls still in flight when
/// this object is disabled are given back then, so the whole amount always returns.
/// </summary>
public class BallGenerator : MonoBehaviour
{
    // ObjectPoolManager
    public ObjectPoolManager objectPoolManager;

    // Instance of class
    public static BallGenerator instance;

    // Parent game object
    public GameObject ballParent;

    // Game object for target UI; the goal box when not set
    public GameObject ballBar;

    // Second target of the moving object
    public Vector3 awayTarget;

    // Check if it's in update
    private bool inUpdate;

    // Creating speed of the moving objects
    protected float creatingSpeed;

    // Speeding up time between two movement
    protected float speedupTime = 5f;

    // The multiplier of the sphere position
    protected float creatingSphereMultiplier = 20f;

    // Rest scale of the target UI, captured in Start
    private Vector3 notScaledValue = Vector3.one;

    // Balls taken off User by AddBall and not given back yet
    private int pendingBalls;

    // Method for awaking this class
    private void Awake()
    {
        // Setting instance as this
        instance = this;
    }

    // Method for enabling this class
    void OnEnable()
    {
        // Marking the ball button as enabled
        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsBallEnabled = true;
    }

    // Method for disabling this class
    void OnDisable()
    {
        // The icons' coroutines stop with this object, so their balls are given back here.
        PayPending();

        // A pulse stopped halfway is reset, so the next one can start.
        inUpdate = false;
        if (ballBar != null)
            ballBar.transform.localScale = notScaledValue;

        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsBallEnabled = false;
    }

    // Method for intilizing this class
    void Start()
    {
        // The controller may have woken after this object was enabled.
        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsBallEnabled = true;

        // Intilizing object pool and finding second target
        if (objectPoolManager == null)
            objectPoolManager = GetComponent<ObjectPoolManager>();

        if (ballBar == null)
        {
            GoalBoxController goalBox = FindObjectOfType<GoalBoxController>();
            if (goalBox != null)
                ballBar = goalBox.gameObject;
        }

        // The bar's position is read once, so a later move of the bar is not followed.
        if (ballBar != null)
        {
            awayTarget      = ballBar.transform.position;
            notScaledValue  = ballBar.transform.localScale;
        }
    }

    // Ball animation method
    public void AddBall(int ball_value)
    {
        // Only a positive amount is animated; the goal box already holds the amount either way.
        if (ball_value <= 0 || !isActiveAndEnabled)
            return;

        // Taking the balls off, to give them back as the icons land
        User.AddBall(ball_value * -1);
        pendingBalls += ball_value;

        // The same split as experience: 3 goals give 2 icons of 1, and the last also carries 1.
        int how_many = (int)Mathf.Sqrt((int)Mathf.Sqrt(ball_value)) * 2;

        // if object count more than 25
        if (how_many > 25)
            how_many = 25;

        // Starting ball animation
        StartCoroutine(BallAnimation(how_many, creatingSpeed, ball_value / how_many, speedupTime, ball_value % how_many));
    }

    // Animates balls
    IEnumerator BallAnimation(int how_many, float creating_speed, int ball_multiplier, float speedup_time, int extra_balls)
    {
        for (int i = 0; i < how_many; i++)
        {
            // Randomizing waiting time
            yield return new WaitForSeconds(creating_speed);

            // The last icon also carries the remainder
            int amount = ball_multiplier;
            if (i == how_many - 1)
                amount += extra_balls;

            // Getting object from pool
            GameObject obj = GetPooledBall();

            // Without an icon the share is given back at once
            if (obj == null)
            {
                Land(amount);
                continue;
            }

            Vector3 startPosition = ballParent != null ? ballParent.transform.position : transform.position;

            // Setting object position
            obj.transform.position = startPosition;

            // Unhiding the object
            obj.SetActive(true);

            // Moving it to a point near the parent, then to the goal box
            StartCoroutine(MoveBall(obj, startPosition + Random.insideUnitSphere * creatingSphereMultiplier, Random.value * speedup_time, amount));
        }
    }

    // An inactive icon of pool index 4, or null when the pool has none to give
    GameObject GetPooledBall()
    {
        if (objectPoolManager == null)
            return null;

        try
        {
            return objectPoolManager.GetPooledObject(4);
        }
        catch (System.Exception e)
        {
            // The pool is not filled before its Start, and has nothing to clone without a prefab.
            Debug.LogWarning("No ball icon available: " + e.Message);
            return null;
        }
    }

    // Moves one icon and gives its balls back when it reaches the goal box
    IEnumerator MoveBall(GameObject obj, Vector3 closeTarget, float speedUpTime, int amount)
    {
        // if speedup time is already low
        if (speedUpTime < 3)
            speedUpTime = 3;

        // Moves it towards the first target
        while (obj != null && !obj.transform.position.AlmostEquals(closeTarget, 3f))
        {
            obj.transform.position = Vector3.Lerp(obj.transform.position, closeTarget, Time.deltaTime * speedUpTime);
            yield return new WaitForEndOfFrame();
        }

        // Moves it towards the second target
        while (obj != null && !obj.transform.position.AlmostEquals(awayTarget, 1))
        {
            obj.transform.position = Vector3.Lerp(obj.transform.position, awayTarget, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }

        // Add to user's balls
        Land(amount);

        // Hiding this object
        if (obj != null)
            obj.SetActive(false);
    }

    // Gives a share back to User and pulses the label
    void Land(int amount)
    {
        pendingBalls -= amount;
        User.AddBall(amount);
        scaleUp();
    }

    // Gives back all the balls still in flight
    void PayPending()
    {
        if (pendingBalls != 0)
        {
            User.AddBall(pendingBalls);
            pendingBalls = 0;
        }
    }

    /// <summary>
    /// This method scales up the UI
    /// </summary>
    void scaleUp()
    {
        // Raising event for animations
        HomeEventManager.RewardEvent();

        if (ballBar == null)
            return;

        // Setting the scale of the UI
        ballBar.transform.localScale = notScaledValue * 1.25f;

        // If it's not in update
        if (!inUpdate && isActiveAndEnabled)
            StartCoroutine(myUpdate());
    }

    /// <summary>
    /// This code processes the UI scaling processes
    /// </summary>
    IEnumerator myUpdate()
    {
        // Is in update
        inUpdate = true;

        // Setting the UI's scale to the normal size
        while (ballBar != null && ballBar.transform.localScale != notScaledValue)
        {
            ballBar.transform.localScale = Vector3.Lerp(ballBar.transform.localScale, notScaledValue, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }
        inUpdate = false;

        // Setting the above operation
        if (ballBar != null)
            ballBar.transform.localScale = notScaledValue;
    }
}
