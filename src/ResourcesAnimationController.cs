using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// This class is for generating new cash or exp by computation and visually on UI
/// </summary>
public class ResourcesAnimationController : MonoBehaviour
{
    // Type of the resource
    public enum ResourceType { Experience, Cash, Coin, Star, Ball };

    // Instance of this class
    public static ResourcesAnimationController instance;

    // Cash to give after the game - event
    public int cashtoGive;

    // Coins to give after the game - event
    public int coinstoGive;

    // Exps to give after the game - event
    public int exptoGive;

    // Star to give after the game - event
    public int startoGive;

    // Ball to give after the game - event
    public int balltoGive;
    
    // If the cash button is enabled
    public bool IsCashEnabled;

    // If the coin button is enaklbed
    public bool IsCoinEnabled;

    // If the exp bar is enabled
    public bool IsExpEnabled;

    // If the star button is enabled
    public bool IsStarEnabled;

    // If the ball button is enabled
    public bool IsBallEnabled;

    // Resource type
    private ResourceType type;

    // Method for awakening this class
    void Awake()
    {
        // ExperienceGenerator and StarGenerator set their flags through this instance in OnEnable,
        // so this Awake has to run before they are enabled.
        instance = this;
    }

    // Method for enabling this class
    void OnEnable()
    {
        // Listening to events
        GameEventManager.StoreMatchResultDidCallBack    += OnStoreMatchFinished;
        // Win, draw and loss share one handler that stores stars and balls.
        GameEventManager.GameWin                        += OnStoreMatchResultDidFinish;
        GameEventManager.GameDraw                       += OnStoreMatchResultDidFinish;
        GameEventManager.GameLost                       += OnStoreMatchResultDidFinish;
        // Pending match rewards are paid only when a section loads.
        EventManager.SectionLoaded                      += OnSectionLoaded;
        EventManager.OpenBox                            += OnOpenBox;
        EventManager.OpenBoxDidFinish                   += OnOpenBoxDidFinish;
        LineUpEventManager.ImproveCardDidFinish         += OnImproveCardDidFinish;
        ShopEventManager.CardDonated                    += OnDonatedCardDidFinish;
        LineUpEventManager.LevelUptoMenu                += OnLevelUptoMenu;
    }

    // Method for disabling this class
    void OnDisable()
    {
        // Unlistening events
        GameEventManager.StoreMatchResultDidCallBack    -= OnStoreMatchFinished;
        // This must mirror the list in OnEnable. A missed removal leaves a static event calling
        // into a disabled or destroyed component.
        GameEventManager.GameWin                        -= OnStoreMatchResultDidFinish;
        GameEventManager.GameDraw                       -= OnStoreMatchResultDidFinish;
        GameEventManager.GameLost                       -= OnStoreMatchResultDidFinish;
        EventManager.SectionLoaded                      -= OnSectionLoaded;
        EventManager.OpenBox                            -= OnOpenBox;
        EventManager.OpenBoxDidFinish                   -= OnOpenBoxDidFinish;
        LineUpEventManager.ImproveCardDidFinish         -= OnImproveCardDidFinish;
        ShopEventManager.CardDonated                    -= OnDonatedCardDidFinish;
        LineUpEventManager.LevelUptoMenu                -= OnLevelUptoMenu;
    }

    // Gets the exp reward from the card that is improved
    void OnImproveCardDidFinish(CardData cd, int exp)
    {
        // Improvement experience is only stored here and is paid when LevelUptoMenu fires.
        exptoGive   = exp;
    }

    // Gets the cash and exp reward from the card that is donated
    void OnDonatedCardDidFinish(CardData cd, int cash, int exp)
    {
        // Unlike improvement, a donation pays both amounts at once.
        exptoGive   = exp;
        cashtoGive  = cash;

        // If exp to give isn't 0
        if(exptoGive != 0)
            StartCoroutine(giveResource(ResourceType.Experience, exptoGive));

        // If cash to give isn't 0
        if (cashtoGive != 0)
            StartCoroutine(giveResource(ResourceType.Cash, cashtoGive));
    }

    // Starts the levelup procedure if leveled
    void OnLevelUptoMenu()
    {
        // Lets user to swióe between sections
        SectionManager.canSwipeSection = true;

        Debug.Log("Enabled swipe");

        // If exp to give is not 0
        if (exptoGive != 0)
            StartCoroutine(giveResource(ResourceType.Experience, exptoGive));
    }

    // Gives the cash rewards
    void OnStoreMatchFinished(GameResult res, int cash, BoxData boxReward = null)
    {
        // If it's not a replay player
        if(SceneManagerHelper.ActiveSceneName != "ReplayPlayer")
        {
            // In the replay scene the cash reward is not stored, so nothing is paid for it later.
            cashtoGive = cash;
        }
    }

    // Gives the star and ball rewards
    void OnStoreMatchResultDidFinish(int homeScore, int rivalScore, int stars)
    {
        // Finding game manager
        GameManager gm = FindObjectOfType<GameManager>();

        // If gamemanager isn't null and net manager isn't empty
        if(gm != null && gm.netManager != null)
        {
            // If net manager is private
            if (gm.netManager.isPrivate)
            {
                // Private network matches give no stars or balls.
                return;
            }
        }

        // If it's not a replay player
        if (SceneManagerHelper.ActiveSceneName != "ReplayPlayer")
        {
            startoGive = stars;
            // The ball reward equals the home score.
            balltoGive = homeScore;
        }
    }

    // Give the reward when resources are given
    void OnSectionLoaded(MenuSection section)
    {
        // Amounts stay pending until the Home section loads. giveResource sets each one back to 0
        // after handing it to its generator.
        if (section.name == "Home" && cashtoGive != 0)
            StartCoroutine(giveResource(ResourceType.Cash, cashtoGive));

        // Only positive star counts are paid, while cash and balls are paid for any nonzero value.
        if (section.name == "Home" && startoGive > 0)
            StartCoroutine(giveResource(ResourceType.Star, startoGive));

        if (section.name == "Home" && balltoGive != 0)
            StartCoroutine(giveResource(ResourceType.Ball, balltoGive));
    }

    /// <summary>
    /// Choose one of the resource to give
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    public void giveSomeResources(ResourceType type,int value)
    {
        // giveResource waits until the matching generator has flagged itself enabled, with no time
        // limit. It then passes the value given, not the field, and zeroes the field whatever it
        // holds by then. The coroutine runs on this object, so deactivating it drops pending
        // payouts.
        StartCoroutine(giveResource(type, value));
    }
    
    // Gives the resources
    public IEnumerator giveResource(ResourceType type, int value)
    {
        // If the resource type is cash
        if (type == ResourceType.Cash)
        {
            // Listens it's enabled
            yield return new WaitUntil(() => IsCashEnabled);

            // Initiate the resource animation
            CashGenerator.instance.AddCash(value);

            // Sets the cash to give
            cashtoGive = 0;
        }

        // If the resource type is coin
        else if (type == ResourceType.Coin)
        {
            // Listens it's enabled
            yield return new WaitUntil(() => IsCoinEnabled);

            // Initiate the resource animation
            CoinGenerator.instance.AddCoins(value);
            
            // Sets the coins to give
            coinstoGive = 0;
        }

        // If the resource type is exp
        else if (type == ResourceType.Experience)
        {
            // Listens it's enabled
            yield return new WaitUntil(() => IsExpEnabled);

            // Initiate the resource animation
            ExperienceGenerator.instance.AddExperience(value);

            // Sets the exps to give
            exptoGive = 0;
        }

        // If the resource type is star
        else if (type == ResourceType.Star)
        {
            // Listens it's enabled
            yield return new WaitUntil(() => IsStarEnabled);

            // Initiate the resource animation
            StarGenerator.instance.AddStar(value);

            // Sets the star to give
            startoGive = 0;
        }

        // If the resource type is ball
        else if (type == ResourceType.Ball)
        {
            // Listens it's enabled
            yield return new WaitUntil(() => IsBallEnabled);
            
            // Initiate the resource animation
            BallGenerator.instance.AddBall(value);

            // Sets the ball to give
            balltoGive = 0;
        }

        // If it's out of the bound
        else
        {
            // Types outside the five finish without paying anything.
            yield return new WaitForSeconds(0);
        }
    }

    // Saves the coins and cash
    void OnOpenBox(List<RewardBase> rewards, BoxType rarity)
    {
        // Gets the coins
        coinstoGive = RewardHelper.GetCoinsReward(rewards);

        // Gets the cash
        cashtoGive = RewardHelper.GetCashReward(rewards);
    }

    // Gives the rewards after the box is opened
    void OnOpenBoxDidFinish()
    {
        // If there is coin to give
        if (coinstoGive != 0)
            StartCoroutine(giveResource(ResourceType.Coin, coinstoGive));

        // If there is cash to give
        if (cashtoGive != 0)
            StartCoroutine(giveResource(ResourceType.Cash, cashtoGive));
    }
}
