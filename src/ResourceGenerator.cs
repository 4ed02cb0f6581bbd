using UnityEngine;
using System.Collections;

/// <summary>
/// The experience flow for a resource the server has already added to User (cash, coins, balls).
/// AddResource takes the amount off, and each icon of the generator's pool index gives its share back
/// when it reaches the target. A share whose icon cannot fly is given back at once, and what is still
/// in flight when this object is disabled is given back then, so the whole amount always returns.
/// </summary>
public abstract class ResourceGenerator : MonoBehaviour
{
    // ObjectPoolManager
    public ObjectPoolManager objectPoolManager;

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

    // Amount taken off User by AddResource and not given back yet
    private int pending;

    // Game object for target UI, as found in Start
    private GameObject bar;

    // Index of the icons in ObjectPoolManager
    protected abstract int PoolIndex { get; }

    // Parent game object the icons start from
    protected abstract GameObject Parent { get; }

    // The target UI: the one set, else the default one of the resource
    protected abstract GameObject FindBar();

    // Adds the amount to User
    protected abstract void Give(int amount);

    // Sets the resource's flag of ResourcesAnimationController
    protected abstract void SetFlag(ResourcesAnimationController controller, bool value);

    // Method for enabling this class
    void OnEnable()
    {
        // Marking the resource's button as enabled
        if (ResourcesAnimationController.instance != null)
            SetFlag(ResourcesAnimationController.instance, true);
    }

    // Method for disabling this class
    void OnDisable()
    {
        // The icons' coroutines stop with this object, so their share is given back here.
        PayPending();

        // A pulse stopped halfway is reset, so the next one can start.
        inUpdate = false;
        if (bar != null)
            bar.transform.localScale = notScaledValue;

        if (ResourcesAnimationController.instance != null)
            SetFlag(ResourcesAnimationController.instance, false);
    }

    // Method for intilizing this class
    void Start()
    {
        // The controller may have woken after this object was enabled.
        if (ResourcesAnimationController.instance != null)
            SetFlag(ResourcesAnimationController.instance, true);

        // Intilizing object pool and finding second target
        if (objectPoolManager == null)
            objectPoolManager = GetComponent<ObjectPoolManager>();

        bar = FindBar();

        // The bar's position is read once, so a later move of the bar is not followed.
        if (bar != null)
        {
            awayTarget      = bar.transform.position;
            notScaledValue  = bar.transform.localScale;
        }
    }

    // Resource animation method
    protected void AddResource(int value)
    {
        // Only a positive amount is animated; User already holds the amount either way.
        if (value <= 0 || !isActiveAndEnabled)
            return;

        // Taking the amount off, to give it back as the icons land
        Give(value * -1);
        pending += value;

        // The same split as experience: 100 gives 6 icons of 16, and the last also carries 4.
        int how_many = (int)Mathf.Sqrt((int)Mathf.Sqrt(value)) * 2;

        // if object count more than 25
        if (how_many > 25)
            how_many = 25;

        // Starting the animation
        StartCoroutine(ResourceAnimation(how_many, creatingSpeed, value / how_many, speedupTime, value % how_many));
    }

    // Animates the resource
    IEnumerator ResourceAnimation(int how_many, float creating_speed, int multiplier, float speedup_time, int extra)
    {
        for (int i = 0; i < how_many; i++)
        {
            // Randomizing waiting time
            yield return new WaitForSeconds(creating_speed);

            // The last icon also carries the remainder
            int amount = multiplier;
            if (i == how_many - 1)
                amount += extra;

            // Getting object from pool
            GameObject obj = GetPooledIcon();

            // Without an icon the share is given back at once
            if (obj == null)
            {
                Land(amount);
                continue;
            }

            Vector3 startPosition = Parent != null ? Parent.transform.position : transform.position;

            // Setting object position
            obj.transform.position = startPosition;

            // Unhiding the object
            obj.SetActive(true);

            // Moving it to a point near the parent, then to the target
            StartCoroutine(MoveIcon(obj, startPosition + Random.insideUnitSphere * creatingSphereMultiplier, Random.value * speedup_time, amount));
        }
    }

    // An inactive icon of the pool index, or null when the pool has none to give
    GameObject GetPooledIcon()
    {
        if (objectPoolManager == null)
            return null;

        try
        {
            return objectPoolManager.GetPooledObject(PoolIndex);
        }
        catch (System.Exception e)
        {
            // The pool is not filled before its Start, and has nothing to clone without a prefab.
            Debug.LogWarning("No icon of pool index " + PoolIndex + " available: " + e.Message);
            return null;
        }
    }

    // Moves one icon and gives its share back when it reaches the target
    IEnumerator MoveIcon(GameObject obj, Vector3 closeTarget, float speedUpTime, int amount)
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

        // Add to user's resource
        Land(amount);

        // Hiding this object
        if (obj != null)
            obj.SetActive(false);
    }

    // Gives a share back to User and pulses the target
    void Land(int amount)
    {
        pending -= amount;
        Give(amount);
        scaleUp();
    }

    // Gives back all the amount still in flight
    void PayPending()
    {
        if (pending != 0)
        {
            Give(pending);
            pending = 0;
        }
    }

    /// <summary>
    /// This method scales up the UI
    /// </summary>
    void scaleUp()
    {
        // Raising event for animations
        HomeEventManager.RewardEvent();

        if (bar == null)
            return;

        // Setting the scale of the UI
        bar.transform.localScale = notScaledValue * 1.25f;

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
        while (bar != null && bar.transform.localScale != notScaledValue)
        {
            bar.transform.localScale = Vector3.Lerp(bar.transform.localScale, notScaledValue, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }
        inUpdate = false;

        // Setting the above operation
        if (bar != null)
            bar.transform.localScale = notScaledValue;
    }
}
