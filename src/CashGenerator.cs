using UnityEngine;
using System.Collections;

/// <summary>
/// Cash version of the experience flow. The server has already added the cash to User, so AddCash
/// takes it off and each icon of pool index 1 gives its share back when it reaches the cash label.
/// Cash whose icon cannot fly is given back at once, and cash still in flight when this object is
/// disabled is given back then, so the whole amount always returns to User.
/// </summary>
public class CashGenerator : MonoBehaviour
{
    // ObjectPoolManager
    public ObjectPoolManager objectPoolManager;

    // Instance of class
    public static CashGenerator instance;

    // Parent game object
    public GameObject cashParent;

    // Game object for target UI; the header's cash label when not set
    public GameObject cashBar;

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

    // Cash taken off User by AddCash and not given back yet
    private int pendingCash;

    // Method for awaking this class
    private void Awake()
    {
        // Setting instance as this
        instance = this;
    }

    // Method for enabling this class
    void OnEnable()
    {
        // Marking the cash button as enabled
        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsCashEnabled = true;
    }

    // Method for disabling this class
    void OnDisable()
    {
        // The icons' coroutines stop with this object, so their cash is given back here.
        PayPending();

        // A pulse stopped halfway is reset, so the next one can start.
        inUpdate = false;
        if (cashBar != null)
            cashBar.transform.localScale = notScaledValue;

        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsCashEnabled = false;
    }

    // Method for intilizing this class
    void Start()
    {
        // The controller may have woken after this object was enabled.
        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsCashEnabled = true;

        // Intilizing object pool and finding second target
        if (objectPoolManager == null)
            objectPoolManager = GetComponent<ObjectPoolManager>();

        if (cashBar == null)
        {
            HeaderMenu header = FindObjectOfType<HeaderMenu>();
            if (header != null && header.cash != null)
                cashBar = header.cash.gameObject;
        }

        // The bar's position is read once, so a later move of the bar is not followed.
        if (cashBar != null)
        {
            awayTarget      = cashBar.transform.position;
            notScaledValue  = cashBar.transform.localScale;
        }
    }

    // Cash animation method
    public void AddCash(int cash_value)
    {
        // Only a positive amount is animated; User already holds the amount either way.
        if (cash_value <= 0 || !isActiveAndEnabled)
            return;

        // Taking the cash off, to give it back as the icons land
        User.AddCash(cash_value * -1);
        pendingCash += cash_value;

        // The same split as experience: 100 gives 6 icons of 16, and the last also carries 4.
        int how_many = (int)Mathf.Sqrt((int)Mathf.Sqrt(cash_value)) * 2;

        // if object count more than 25
        if (how_many > 25)
            how_many = 25;

        // Starting cash animation
        StartCoroutine(CashAnimation(how_many, creatingSpeed, cash_value / how_many, speedupTime, cash_value % how_many));
    }

    // Animates cash
    IEnumerator CashAnimation(int how_many, float creating_speed, int cash_multiplier, float speedup_time, int extra_cash)
    {
        for (int i = 0; i < how_many; i++)
        {
            // Randomizing waiting time
            yield return new WaitForSeconds(creating_speed);

            // The last icon also carries the remainder
            int amount = cash_multiplier;
            if (i == how_many - 1)
                amount += extra_cash;

            // Getting object from pool
            GameObject obj = GetPooledCash();

            // Without an icon the share is given back at once
            if (obj == null)
            {
                Land(amount);
                continue;
            }

            Vector3 startPosition = cashParent != null ? cashParent.transform.position : transform.position;

            // Setting object position
            obj.transform.position = startPosition;

            // Unhiding the object
            obj.SetActive(true);

            // Moving it to a point near the parent, then to the cash label
            StartCoroutine(MoveCash(obj, startPosition + Random.insideUnitSphere * creatingSphereMultiplier, Random.value * speedup_time, amount));
        }
    }

    // An inactive icon of pool index 1, or null when the pool has none to give
    GameObject GetPooledCash()
    {
        if (objectPoolManager == null)
            return null;

        try
        {
            return objectPoolManager.GetPooledObject(1);
        }
        catch (System.Exception e)
        {
            // The pool is not filled before its Start, and has nothing to clone without a prefab.
            Debug.LogWarning("No cash icon available: " + e.Message);
            return null;
        }
    }

    // Moves one icon and gives its cash back when it reaches the label
    IEnumerator MoveCash(GameObject obj, Vector3 closeTarget, float speedUpTime, int amount)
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

        // Add to user's cash
        Land(amount);

        // Hiding this object
        if (obj != null)
            obj.SetActive(false);
    }

    // Gives a share back to User and pulses the label
    void Land(int amount)
    {
        pendingCash -= amount;
        User.AddCash(amount);
        scaleUp();
    }

    // Gives back all the cash still in flight
    void PayPending()
    {
        if (pendingCash != 0)
        {
            User.AddCash(pendingCash);
            pendingCash = 0;
        }
    }

    /// <summary>
    /// This method scales up the UI
    /// </summary>
    void scaleUp()
    {
        // Raising event for animations
        HomeEventManager.RewardEvent();

        if (cashBar == null)
            return;

        // Setting the scale of the UI
        cashBar.transform.localScale = notScaledValue * 1.25f;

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
        while (cashBar != null && cashBar.transform.localScale != notScaledValue)
        {
            cashBar.transform.localScale = Vector3.Lerp(cashBar.transform.localScale, notScaledValue, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }
        inUpdate = false;

        // Setting the above operation
        if (cashBar != null)
            cashBar.transform.localScale = notScaledValue;
    }
}
