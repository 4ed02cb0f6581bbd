using UnityEngine;
using System.Collections;

/// <summary>
/// Coin version of the experience flow. The server has already added the coins to User, so
/// AddCoins takes them off and each icon of pool index 0 gives its share back when it reaches the
/// coins label. Coins whose icon cannot fly are given back at once, and coins still in flight when
/// this object is disabled are given back then, so the whole amount always returns to User.
/// </summary>
public class CoinGenerator : MonoBehaviour
{
    // ObjectPoolManager
    public ObjectPoolManager objectPoolManager;

    // Instance of class
    public static CoinGenerator instance;

    // Parent game object
    public GameObject coinParent;

    // Game object for target UI; the header's coins label when not set
    public GameObject coinBar;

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

    // Coins taken off User by AddCoins and not given back yet
    private int pendingCoins;

    // Method for awaking this class
    private void Awake()
    {
        // Setting instance as this
        instance = this;
    }

    // Method for enabling this class
    void OnEnable()
    {
        // Marking the coin button as enabled
        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsCoinEnabled = true;
    }

    // Method for disabling this class
    void OnDisable()
    {
        // The icons' coroutines stop with this object, so their coins are given back here.
        PayPending();

        // A pulse stopped halfway is reset, so the next one can start.
        inUpdate = false;
        if (coinBar != null)
            coinBar.transform.localScale = notScaledValue;

        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsCoinEnabled = false;
    }

    // Method for intilizing this class
    void Start()
    {
        // The controller may have woken after this object was enabled.
        if (ResourcesAnimationController.instance != null)
            ResourcesAnimationController.instance.IsCoinEnabled = true;

        // Intilizing object pool and finding second target
        if (objectPoolManager == null)
            objectPoolManager = GetComponent<ObjectPoolManager>();

        if (coinBar == null)
        {
            HeaderMenu header = FindObjectOfType<HeaderMenu>();
            if (header != null && header.coins != null)
                coinBar = header.coins.gameObject;
        }

        // The bar's position is read once, so a later move of the bar is not followed.
        if (coinBar != null)
        {
            awayTarget      = coinBar.transform.position;
            notScaledValue  = coinBar.transform.localScale;
        }
    }

    // Coin animation method
    public void AddCoins(int coin_value)
    {
        // Only a positive amount is animated; User already holds the amount either way.
        if (coin_value <= 0 || !isActiveAndEnabled)
            return;

        // Taking the coins off, to give them back as the icons land
        User.AddCoins(coin_value * -1);
        pendingCoins += coin_value;

        // The same split as experience: 100 gives 6 icons of 16, and the last also carries 4.
        int how_many = (int)Mathf.Sqrt((int)Mathf.Sqrt(coin_value)) * 2;

        // if object count more than 25
        if (how_many > 25)
            how_many = 25;

        // Starting coin animation
        StartCoroutine(CoinAnimation(how_many, creatingSpeed, coin_value / how_many, speedupTime, coin_value % how_many));
    }

    // Animates coins
    IEnumerator CoinAnimation(int how_many, float creating_speed, int coin_multiplier, float speedup_time, int extra_coins)
    {
        for (int i = 0; i < how_many; i++)
        {
            // Randomizing waiting time
            yield return new WaitForSeconds(creating_speed);

            // The last icon also carries the remainder
            int amount = coin_multiplier;
            if (i == how_many - 1)
                amount += extra_coins;

            // Getting object from pool
            GameObject obj = GetPooledCoin();

            // Without an icon the share is given back at once
            if (obj == null)
            {
                Land(amount);
                continue;
            }

            Vector3 startPosition = coinParent != null ? coinParent.transform.position : transform.position;

            // Setting object position
            obj.transform.position = startPosition;

            // Unhiding the object
            obj.SetActive(true);

            // Moving it to a point near the parent, then to the coins label
            StartCoroutine(MoveCoin(obj, startPosition + Random.insideUnitSphere * creatingSphereMultiplier, Random.value * speedup_time, amount));
        }
    }

    // An inactive icon of pool index 0, or null when the pool has none to give
    GameObject GetPooledCoin()
    {
        if (objectPoolManager == null)
            return null;

        try
        {
            return objectPoolManager.GetPooledObject(0);
        }
        catch (System.Exception e)
        {
            // The pool is not filled before its Start, and has nothing to clone without a prefab.
            Debug.LogWarning("No coin icon available: " + e.Message);
            return null;
        }
    }

    // Moves one icon and gives its coins back when it reaches the label
    IEnumerator MoveCoin(GameObject obj, Vector3 closeTarget, float speedUpTime, int amount)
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

        // Add to user's coins
        Land(amount);

        // Hiding this object
        if (obj != null)
            obj.SetActive(false);
    }

    // Gives a share back to User and pulses the label
    void Land(int amount)
    {
        pendingCoins -= amount;
        User.AddCoins(amount);
        scaleUp();
    }

    // Gives back all the coins still in flight
    void PayPending()
    {
        if (pendingCoins != 0)
        {
            User.AddCoins(pendingCoins);
            pendingCoins = 0;
        }
    }

    /// <summary>
    /// This method scales up the UI
    /// </summary>
    void scaleUp()
    {
        // Raising event for animations
        HomeEventManager.RewardEvent();

        if (coinBar == null)
            return;

        // Setting the scale of the UI
        coinBar.transform.localScale = notScaledValue * 1.25f;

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
        while (coinBar != null && coinBar.transform.localScale != notScaledValue)
        {
            coinBar.transform.localScale = Vector3.Lerp(coinBar.transform.localScale, notScaledValue, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }
        inUpdate = false;

        // Setting the above operation
        if (coinBar != null)
            coinBar.transform.localScale = notScaledValue;
    }
}
