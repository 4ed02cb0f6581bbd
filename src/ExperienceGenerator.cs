using UnityEngine;
using System.Collections;

/// <summary>
/// Experience manager
/// </summary>
public class ExperienceGenerator : MonoBehaviour
{
    // ObjectPoolManager
    public ObjectPoolManager objectPoolManager;

    // Instance of class
    public static ExperienceGenerator instance;

    // Parent game object
    public GameObject experienceParent;

    // First target of the moving object
    public GameObject experienceTarget;

    // Game object for target UI
    public GameObject experienceBar;

    // Rect transform of the bar
    public RectTransform experienceBarImage;

    // Second target of the moving object
    public Vector3 awayTarget;

    // Check if it's in update
    private bool inUpdate;

    // Creatng speed of the moving objects
    protected float creatingSpeed;

    // Speeding up time between two movement
    protected float speedupTime = 5f;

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
        // Marking the exp bar as enabled
        ResourcesAnimationController.instance.IsExpEnabled = true;
    }

    // Method for intilizing this class
    void Start()
    {
        // Intilizing object pool and finfin second target
        objectPoolManager       = GetComponent<ObjectPoolManager>();
        // The header's position is read once, so a later move of the header is not followed. A
        // "Canvas/Header" object with a HeaderMenu must exist when Start runs.
        awayTarget              = GameObject.Find("Canvas/Header").GetComponent<HeaderMenu>().userExp.gameObject.transform.position;
    }

    // Experience animation method
    public void AddExperience(int experience_value)
    {
        // Zero is rejected here because it would give zero icons and a division by zero in the
        // share split below.
        if (experience_value == 0)
            return;

        // Adding experience
        User.AddExperience(experience_value * -1);

        // The icon count grows with the fourth root and is always even. For example, 100 gives
        // sqrt 10, truncated to 3, so 6 icons. Each icon carries 100 / 6 = 16, and the last one
        // also carries 100 % 6 = 4.
        int how_many = (int)Mathf.Sqrt((int)Mathf.Sqrt(experience_value)) * 2;

        // if object count more than 25
        if (how_many > 25)
            how_many = 25;

        // Starting experience animation
        StartCoroutine(CoinAnimation(how_many, creatingSpeed, experience_value/how_many, speedupTime, experience_value%how_many));
    }

    // Animates experiences
    IEnumerator CoinAnimation(int how_many, float creating_speed,int coin_multiplier, float speedup_time,int extra_coins)
    {
        // Ids run from 0 to how_many - 1. The movement treats id how_many - 1 as the icon that
        // also carries the remainder.
        for (int i = 0; i < how_many; i++)
        {
            // Randomizing waiting time
            yield return new WaitForSeconds(creating_speed);

            // Getting object from pool
            GameObject obj              = objectPoolManager.GetPooledObject(2);

            // Setting object position
            obj.transform.position      = experienceParent.transform.position;

            // Getting movement comp.
            ExperienceMovement em       = obj.GetComponent<ExperienceMovement>();

            // Setting the next position
            em.closeTarget              = experienceParent.transform.position + Random.insideUnitSphere * creatingSphereMultiplier;

            // Setting the away target
            em.awayTarget               = awayTarget;

            // Setting the id
            em.experience_id = i;
            // The total passed here is the icon count, not an amount. The rate given to myUpdate
            // is raised to at least 3 there.
            em.changeTarget(coin_multiplier, Random.value * speedup_time,extra_coins,how_many);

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
        experienceBar.transform.localScale = Vector3.one * 1.1f;

        // Raising event for animations
        HomeEventManager.RewardEvent();

        // The bar width is refreshed on every landing, so it follows User.experience as each share
        // is added back.
        updateExpBar();

        // If it's not in update
        if (!inUpdate)
            StartCoroutine(myUpdate());
    }

    /// <summary>
    /// The bar is 400 units wide at a full level. For example, 250 of 1000 experience gives a width
    /// of 100.
    /// </summary>
    private void updateExpBar()
    {
        experienceBarImage.sizeDelta    = new Vector2((400f / User.nextLevelExp) * User.experience, experienceBarImage.rect.height);
        // A full or overfull bar is shown as empty.
        if (experienceBarImage.rect.width >= 400f)
            experienceBarImage.sizeDelta = new Vector2(0, experienceBarImage.rect.height);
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
        while (experienceBar.transform.localScale != Vector3.one)
        {
            // Each frame closes a fraction of the remaining gap. The loop ends when Unity's
            // approximate Vector3 comparison matches, and the scale is then set exactly.
            experienceBar.transform.localScale = Vector3.Lerp(experienceBar.transform.localScale, Vector3.one, Time.deltaTime * 5);
            yield return new WaitForEndOfFrame();
        }
        // While this loop runs, scaleUp only resets the scale and this same loop shrinks it again,
        // so only one pulse coroutine is active at a time.
        inUpdate = false;

        // Setting the above operation
        experienceBar.transform.localScale = Vector3.one;
    }
}
