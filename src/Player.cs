/*
 * Holds one side's score and mana and deals random lineup cards without repeats. keyIndex lists
 * the lineup keys not yet drawn. It is rebuilt from the lineup on every turn end and game start
 * through event subscriptions, and DrawCard refills it once it is empty. Mana starts at 1/1, and
 * IncreaseMaxMana raises the maximum by one up to 5 and refills current mana, keeping a ManaBar in
 * sync when one exists.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    protected CollectionManager collectionManager;
    public int score;
    public int maxMana = 1;
    public int currentMana = 1;
    public int currentAvailableMana = 1;
    public int afkPlayCounter = 0;
    public ManaBar manaBar;
    /// <summary>
    /// Cap applied by IncreaseMaxMana; SetMaxMana does not check it.
    /// </summary>
    protected const int maxManaPermitido = 5;
    protected const int maxTurns = 7;
    /// <summary>
    /// Lineup keys still available to DrawCard in the current pool.
    /// </summary>
    protected List<int> keyIndex;

    public Player() { }

    void OnEnable()
    {
        GameEventManager.EndTurn += RefreshCardPool;
        GameEventManager.GameStart += StartCardPool;
    }

    void OnDisable()
    {
        GameEventManager.EndTurn -= RefreshCardPool;
        GameEventManager.GameStart -= StartCardPool;
    }

    void Start()
    {
        collectionManager = FindObjectOfType<CollectionManager>();
        manaBar = FindObjectOfType<ManaBar>();
        RestartManaValues();
    }

    public virtual void DestroyCard(Card c)
    {
        Destroy(c.gameObject.transform.parent.gameObject);
    }

    public void ScorePoint(int x = 1)
    {
        score += x;
        // Fires the goal event after the score changes, so listeners read the new total.
        GameEventManager.GoalEvent(this);
    }

    public int GetScore()
    {
        return score;
    }

    public CardData DrawCard(int i = 0)
    {
        if (keyIndex.Count <= 0)
        {
            keyIndex = collectionManager.lineupCards.Keys.ToList();
        }

        // Picks a random remaining key and removes it, so repeated draws use every key once before
        // the pool is refilled.
        int value = UnityEngine.Random.Range(0, keyIndex.Count);
        List<int> intList = new List<int>(keyIndex);

        CardData userCard = new CardData(collectionManager.lineupCards[intList[value]]);

        keyIndex.Remove(intList[value]);
        return userCard;
    }

    public void RefreshCardPool(Player player, int turnNumber)
    {
        keyIndex = collectionManager.lineupCards.Keys.ToList();
    }

    public void StartCardPool(int turnPhase)
    {
        keyIndex = collectionManager.lineupCards.Keys.ToList();
    }

    /// <summary>
    /// Refills current mana to the new max. manaDiff passes the amount restored plus one when max
    /// grows; for example, max 3 and current 1 gives 3 to the bar. Without a mana bar only the
    /// values change.
    /// </summary>
    public void IncreaseMaxMana()
    {
        manaBar = FindObjectOfType<ManaBar>();
        int manaDiff = 0;
        manaDiff = maxMana - currentMana;
        if (maxMana < maxManaPermitido)
        {
            manaDiff++;
            maxMana++;


            if (manaBar != null)
            {
                manaBar.SumaMana(manaDiff, maxMana, currentMana);
            }

            currentMana = maxMana;
        }
        else
        {

            if (manaBar != null)
            {
                manaBar.SumaMana(manaDiff, maxMana, currentMana);
            }
            currentMana = maxMana;
        }
        if (manaBar != null)
        {
            manaBar.UpdateManaText(currentMana, maxMana);
        }
    }

    /// <summary>
    /// Checks against currentMana, not currentAvailableMana.
    /// </summary>
    public bool HasEnoughMana(int mana)
    {
        if (currentMana >= mana)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void RestartManaValues()
    {
      maxMana = 1;
      currentMana = 1;
      currentAvailableMana = 1;
    }

    public void RestartMana()
    {
      RestartManaValues();
    }

    /// <summary>
    /// Adds one with no cap, unlike IncreaseMaxMana.
    /// </summary>
    public void SetMaxMana()
    {
        maxMana += 1;
    }

    public void SetCurrentMana(int currentMana)
    {
        this.currentMana = currentMana;
    }

    public int GetCurrentMana()
    {
        return currentMana;
    }

    public int GetMaxMana()
    {
        return maxMana;
    }
}
