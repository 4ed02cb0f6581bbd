using UnityEngine;
using System.Collections;

/// <summary>
/// Star version of the experience flow. It uses pool index 3, has no width bar, and pulses relative
/// to the scale captured at start.
/// </summary>
public class StarGenerator : MonoBehaviour
{
    // ObjectPoolManager
    public ObjectPoolManager objectPoolManager;

    // Instance of class
    public static StarGenerator instance;

    // Parent game object
    public GameObject starParent;

    // Game object for target UI
    public GameObject starBar;

    // Second target of the moving object
    public Vector3 awayTarget;

    // Check if it's in update
    private bool inUpdate;

    // Creating speed of the moving objects
    protected float creatingSpeed;

    // Speeding up time between two movement
    protected float speedupTime = 5f;

    /// <summary>
    /// This is the rest scale captured in Start. The pulse goes to 1.25 times it and shrinks back
    /// to it.
    /// </summary>
    private Vector3 notScaledValue;

    // The multiplier of the sphere position
    protected float creatingSphereMultiplier = 20f;

    // Method for awaking this class
    private void Awake()
    {
        // Setting instance as this
        instance = this;
    }

    // Method for enabling this class
    void OnEnable()
    {
        // Marking the star button as enabled
        ResourcesAnimationController.instance.IsStarEnabled = true;
    }

    // Method for intilizing this class
    void Start()
    {
        // Intilizing object pool and finfin second target
        objectPoolManager   = GetComponent<ObjectPoolManager>();
        // The bar's position is read once, so a later move of the bar is not followed.
        awayTarget          = starBar.transform.position;
        notScaledValue      = starBar.transform.localScale;
    }

    // Star animation method
    public void AddStar(int star_value)
    {
        // Zero is rejected because it would give zero icons and a division by zero in the split.
        if (star_value == 0)
            return;

        // Adding star
        User.AddStar(star_value*-1);

        // For example, 50 stars gives sqrt 7, then sqrt 2, so 4 icons of 12 each, and the last
        // icon adds 50 % 4 = 2. The count is always even, and values of 28561 or more hit the cap
        // of 25.
        int how_many = (int)Mathf.Sqrt((int)Mathf.Sqrt(star_value)) * 2;

        // if object count more than 25
        if (how_many > 25)
            how_many = 25;

        // Starting star animation
        StartCoroutine(CoinAnimation(how_many, creatingSpeed, star_value / how_many, speedupTime, star_value % how_many));
    }

    // Animates stars
    IEnumerator CoinAnimation(int how_many, float creating_speed, int coin_multiplier, float speedup_time, int extra_coins)
    {
        for (int i = 0; i < how_many; i++)
        {
            // Randomizing waiting time
            yield return new WaitForSeconds(creating_speed);

            // Getting object from pool
            GameObject obj = objectPoolManager.GetPooledObject(3);

            // Setting object position
            obj.transform.position = starParent.transform.position;

            // Getting movement comp.
            StarMovement em = obj.GetComponent<StarMovement>();

            // Setting the next position
            em.closeTarget = starParent.transform.position + Random.insideUnitSphere * creatingSphereMultiplier;

            // Setting the away target
            em.awayTarget = awayTarget;

            // Setting the id
            em.star_id = i;
            // The last argument is the icon count, which lets the movement recognise id how_many -
            // 1.
            em.changeTarget(coin_multiplier, Random.value * speedup_time, extra_coins,how_many);

            // Starting moving
            StartCoroutine(em.myUpdate(Random.value * speedupTime));

            // Unhiding the object
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// This method scales up the UI
    /// </summary>
    public void scaleUp()
    {
        // Setting the scale of the UI
        starBar.transform.localScale = notScaledValue * 1.25f;

        // Raising event for animations
        HomeEventManager.RewardEvent();

        // If it's not in update
        if (!inUpdate)
            StartCoroutine(myUpdate());
    }

    /// <summary>
    /// This code processes the UI scaling processes
    /// </summary>
    /// <returns></returns>
    IEnumerator myUpdate()
    {
        // Is in update
        inUpdate = true;

        // Setting the UI's scale to the normal size
        while (starBar.transform.localScale != notScaledValue)
        {
            // The loop ends on Unity's approximate Vector3 equality, and the scale is then set
            // exactly to the rest value.
            starBar.transform.localScale = Vector3.Lerp(starBar.transform.localScale, notScaledValue, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }
        // A scaleUp call during the loop only resets the scale, so this single loop handles every
        // pulse.
        inUpdate = false;

        // Setting the above operation
        starBar.transform.localScale = notScaledValue;
    }
}
