/*
 * Represents the rival side and turns remote or bot decisions into board actions.
 * PlayCardRemotely, PlayCardMagicRemotely and PlaySkillRemotely rebuild a card, a magic card or a
 * skill from data or ids and run it through the Card, CardMagic or Skill play paths, raising game
 * events for the visuals. When playAsBot is set, Update runs a timer that plays a randomly drawn
 * card during this player's turn. The board manager is fetched again whenever its reference is
 * null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RemotePlayer : Player
{
    private GameManager gameManager;
    public GameObject   cardPrefab; 
    private BoardManager bm;
    public static string RemoteLineup;
    public static string RemoteName;
    public static int lvl;

    private List<Card> handCards;
    /// <summary>
    /// Delay before the next timed play; it is re-randomized after each play.
    /// </summary>
    private float       waitTime;
    /// <summary>
    /// Scheduled time of the next bot play; 0 means no play is scheduled.
    /// </summary>
    private float       timeTurnStarted;
    public bool         playAsBot;
    private float       initialWaitTime;

    public string gameId;

    public RemotePlayer() { }

    public string GetRemoteName()
    {
        return RemoteName;
    }

    void Start()
    {
        collectionManager = FindObjectOfType<CollectionManager>();
        gameManager = FindObjectOfType<GameManager>();
        handCards = new List<Card>();
        waitTime = 4.0f;
        initialWaitTime = waitTime;
        RemoteName = "John Doe";
        bm = FindObjectOfType<BoardManager>();
    }

    void Update()
    {
        if (playAsBot)
        {
            if (gameManager.IsPlayerTurn(this))
            {
                // On the first frame of its turn, a play is scheduled waitTime ahead. When that
                // time passes, a card is played and the schedule is cleared, so plays repeat for
                // as long as the turn lasts.
                if (timeTurnStarted > 0)
                {
                    if (Time.time > timeTurnStarted)
                    {
                        PlayCard();
                        timeTurnStarted = 0;
                        // The new delay ranges from initialWaitTime up to 2.5 times that value;
                        // with 4.0, it is 4 to 10 seconds.
                        waitTime = initialWaitTime + UnityEngine.Random.value * (initialWaitTime * 1.5f);
                    }
                }
                else
                {
                    timeTurnStarted = Time.time + waitTime;
                }
            }
        }
    }

    /// <summary>
    /// Creates five card objects as children of this player, each owned by it and holding a drawn
    /// card, and keeps them in handCards.
    /// </summary>
    void DrawInitialCards()
    {
        Card c;
        for (int i = 0; i < 5; i++)
        {
            var go = Instantiate(cardPrefab, transform.position, Quaternion.identity) as GameObject;
            go.transform.SetParent(gameObject.transform);
            c = go.GetComponent<Card>();
            c.owner = this;
            c.data = DrawCard(0);
            handCards.Add(c);
        }
    }

    /// <summary>
    /// Plays a freshly drawn card with no cell and position -1, then destroys the temporary card
    /// object.
    /// </summary>
    public void PlayCard()
    {
        
        var go = Instantiate(cardPrefab, transform.position, Quaternion.identity) as GameObject;
        go.transform.SetParent(gameObject.transform);
        Card c = go.GetComponent<Card>();
        Cell cell = null;
        c.Init(this, DrawCard(0));
        c.DoStart();
        
        c.PlayCard(c, cell, -1);
        Destroy(c.gameObject);
       
    }

    /// <summary>
    /// Places the given card on the board's enemy cell at the requested position. The play event is
    /// raised before PlayCard runs, and the card object is then destroyed.
    /// </summary>
    public void PlayCardRemotely(CardData cd,int tablePosition)
    {
        var go = Instantiate(cardPrefab, transform.position, Quaternion.identity) as GameObject;
        go.transform.SetParent(gameObject.transform);
        Card c = go.GetComponentInChildren<Card>();
        Cell cell = gameManager.board.getEnemyCell();
        c.Init(this, cd);
        c.DoStart();

        GameEventManager.PlayCardEvent(c, cell, null, true);
        c.PlayCard(c, cell, tablePosition);
        FindObjectOfType<HandManager>().DestroyCard(c);

        if (c != null)
        {
            DestroyObject(c.gameObject);
        }
    }

    /// <summary>
    /// Failures in the target lookup are swallowed and leave the target null, so the magic card
    /// still plays; the bot sends -1 when it has no target.
    /// </summary>
    public void PlayCardMagicRemotely(int id, int  targetId)
    {
        CardMagic cm = FindObjectOfType<HandManager>().CreateMagicFromIdForRemotePlayer(id, this);
        PlayerToken target = null;
        Cell cell = null;
        try
        {
            if (bm == null)
            {
                bm = FindObjectOfType<BoardManager>();
            }
            target = bm.GetTokenById(targetId);
        }
        catch
        {
        }
        
        GameEventManager.PlayCardEvent(cm, cell, target, true);
        cm.Play(target, true);
    }

    /// <summary>
    /// Resolves the skill from the rival player with this id and falls back to the rival magic card
    /// with the same id, logging lookup errors. It returns early when there is no board manager or
    /// no skill.
    /// </summary>
    public void PlaySkillRemotely( int id, int targetId)
    {
        Skill skill=null;
        if (bm == null)
        {
            bm = FindObjectOfType<BoardManager>();
        }

        if (bm == null)
        {
            return;
        }

        PlayerToken playerToken = bm.GetTokenByCardDataId(gameManager.remotePlayer,id);

        try
        {
            if (collectionManager.GetRivalPlayerById(id) != null)
            {
                skill = collectionManager.GetRivalPlayerById(id).skill;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        try
        {
            if (skill == null && collectionManager.GetRivalMagicById(id) != null)
            {
                skill = collectionManager.GetRivalMagicById(id).skill;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        PlayerToken target = null;

        try
        {
            target = bm.GetTokenById(targetId);
        }
        catch( Exception e)
        {
            Debug.Log("Error getting target: " + e.ToString());
        }

        // With both a target and a skill, it applies the skill to that token and shows the effect
        // line only when id and targetId differ.
        if (target != null && skill != null)
        {
            skill.ApplyEffects(target);
            target.UpdateInterfaceData();
            
            if (playerToken != null && id != targetId)
            {
                GameEventManager.SkillPlayedEvent(playerToken.transform.position, target.transform.position, skill.GetSkillColor());
            }
        }
        else
        {
            if (skill == null)
            {
                return;
            }
          
            // Without a target token, keeper skills hit the matching keeper when any effect
            // applies, and area skills hit every target with the token for this id as source.
            // Errors in this branch are swallowed.
            try
            {
                if (skill.target == TargetType.EnemyKeeper && skill.CanApplyAnyEffect(gameManager.userKeeper))
                {
                    skill.ApplyEffects(gameManager.userKeeper);
                    gameManager.userKeeper.UpdateInterfaceData();
                    if (playerToken != null)
                    {
                        GameEventManager.SkillPlayedEvent(playerToken.transform.position, gameManager.userKeeper.transform.position, skill.GetSkillColor());
                    }
                }

                if (skill.target == TargetType.FriendlyKeeper && skill.CanApplyAnyEffect(gameManager.remoteKeeper))
                {
                    skill.ApplyEffects(gameManager.remoteKeeper);
                    gameManager.remoteKeeper.UpdateInterfaceData();
                    if (playerToken != null)
                    {
                        GameEventManager.SkillPlayedEvent(playerToken.transform.position, gameManager.remoteKeeper.transform.position, skill.GetSkillColor());
                    }
                }

                if (skill.target == TargetType.AllEnemy || skill.target == TargetType.AllFriendly)
                {
                    skill.ApplyEffects(skill.GetMultipleTargetsRemote(bm), bm.GetTokenById(id), false);
                }
            }
            catch
            {
            }
        }
    }
}
