/*
 * Plays the rival side in bot games by reacting to game events. When the user's turn ends, a
 * coroutine refills the bot's mana, draws a simulated hand from the rival lineup, and then runs
 * card plays, attacks, card plays and attacks again before ending the bot's turn. Plays are chosen
 * greedily: every player card and magic card in hand is scored by RateCardPlay or
 * RateMagicCardPlay, and the best strictly positive score is played until nothing scores above
 * zero. Attacks work the same way, scoring each attacker against each user token and the user
 * keeper. The makingPlays flag is shared between the coroutines so that each phase waits for the
 * previous one to finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotAI : MonoBehaviour
{
    protected CollectionManager cm;
    protected BoardManager bm;
    protected HandManager hm;
    protected GameManager gm;
    protected NetworkManager net;
    /// <summary>
    /// Budget for the current bot turn. It is set from the player's maxMana at turn start and
    /// lowered by each card played, and the rating methods give 0 to any card that costs more.
    /// </summary>
    protected int mana;
    /// <summary>
    /// Written only by RateMagicCardPlay when setTarget is true. MakeCardPlays reads it right after
    /// that call, so the rating must run before the magic card is played.
    /// </summary>
    protected PlayerToken targetForMagic;
    /// <summary>
    /// True while MakeCardPlays or MakeAttacks is running. OnTurnEndRoutine polls it with WaitUntil
    /// so that the phases never overlap.
    /// </summary>
    protected bool makingPlays;
    public bool debug;
    /// <summary>
    /// Delay in seconds before the bot's turn starts and between successive plays and attacks.
    /// </summary>
    public float timeBetweenPlays;
    /// <summary>
    /// Set in Awake, so the most recently awakened BotAI is the one reachable here.
    /// </summary>
    public static BotAI instance;
    protected List<GameObject> cardPool = new List<GameObject>();
    /// <summary>
    /// Simulated hand of up to three player cards drawn from the rival lineup. It holds plain
    /// CardData, not card objects.
    /// </summary>
    protected List<CardData> cardsinHand = new List<CardData>();
    /// <summary>
    /// Simulated hand of up to two magic cards drawn from the rival magic lineup.
    /// </summary>
    protected List<CardData> magicCardsinHand = new List<CardData>();
    private static Action bft;

    protected virtual void Start()
    {
        // All bot logic assumes these scene managers exist. They are looked up only once.
        cm = FindObjectOfType<CollectionManager>();
        bm = FindObjectOfType<BoardManager>();
        hm = FindObjectOfType<HandManager>();
        gm = FindObjectOfType<GameManager>();
        net = FindObjectOfType<NetworkManager>();
    }

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        // These subscriptions are paired with removals in OnDisable, so a disabled bot stops
        // reacting to turns.
        GameEventManager.EndTurn += OnTurnEnd;
        GameEventManager.GameStart += OnGameStart;
        GameEventManager.MulliganEnded += OnMulliganEnded;

    }

    void OnDisable()
    {
        GameEventManager.EndTurn -= OnTurnEnd;
        GameEventManager.GameStart -= OnGameStart;
        GameEventManager.MulliganEnded -= OnMulliganEnded;

    }

    private void OnMulliganEnded()
    {
        // After a mulligan in a bot game, the simulated hand is emptied and the game-start logic
        // runs again with phase 0.
        if (gm.isBotGame)
        {
            RemoveAllCardsFromHand();
            OnGameStart(0);
        }
    }

    private void OnGameStart(int turnPhase)
    {
        if (gm.isBotGame)
        {
            RemoveAllCardsFromHand();
            // OnTurnEnd acts only when it receives the user player. If it is the user's turn, the
            // remote player is passed and the bot waits; otherwise the user player is passed and
            // the bot's turn starts at once.
            Player whoGoesFirst = null;
            if (gm.IsPlayerTurn(gm.userPlayer))
            {
                whoGoesFirst = gm.remotePlayer;
            }
            else
            {
                whoGoesFirst = gm.userPlayer;
            }
            OnTurnEnd(whoGoesFirst, 1);
        }
    }

    /// <summary>
    /// Fills the simulated hands. With botMulligan on, userDivision below 9 and an empty hand, the
    /// hand gets the three cheapest eligible cards, and random drawing is skipped whenever either
    /// mulligan branch ran. Otherwise random cards top the hand up to three.
    /// </summary>
    void DrawCards()
    {
        int value = 0;

        // The array has eight slots. With fewer lineup cards the trailing slots stay null, and the
        // random range below uses Count, so only filled slots are drawn.
        CardData[] cardsAvailable = new CardData[8];
        cm.rivalLineupCards.Values.CopyTo(cardsAvailable, 0);

        bool lastMulliganCard = false;

        if (Config.botMulligan && User.userDivision < 9 && cardsinHand.Count <= 0)
        {
            for (int i = 0; i < 3; i++)
            {
                cardsinHand.Add(GetLowestCostCardNotInHand());
            }
            lastMulliganCard = true;
        }

        if (Config.botMulligan && User.userDivision < 9 && magicCardsinHand.Count <= 0)
        {
            for (int i = 0; i < 2; i++)
            {
                magicCardsinHand.Add(GetLowestCostMagicCardNotInHand());
            }

            lastMulliganCard = true;
        }

        if (!lastMulliganCard)
        {
            // Draws just enough to reach three cards; for example, with 1 card in hand, 2 are
            // drawn.
            int cardsToDraw = 3 - cardsinHand.Count;
            for (int i = 0; i < cardsToDraw; i++)
            {
                value = UnityEngine.Random.Range(0, cm.rivalLineupCards.Count);
                // Rerolls until it finds a card that is neither already in hand nor one of the
                // remote player's tokens on the field.
                while (cardsinHand.Contains(cardsAvailable[value]) || (cardsAvailable[value] != null && IsPlayerOnField(cardsAvailable[value].id)))
                {
                    value = UnityEngine.Random.Range(0, cm.rivalLineupCards.Count);
                }
                cardsinHand.Add(cardsAvailable[value]);
            }
        } 
    }

    protected CardData GetLowestCostCardNotInHand()
    {

        // On missing state, it shows an error overlay whose action exits the app, logs a backend
        // error if the logger exists, and returns null.
        if (this.cm == null || this.cardsinHand == null || this.cm.rivalLineupCards == null)
        {
            UIOverlayManager.CreateErrorOverlay("Oops, something went wrong when connecting with the rival.", SceneLoadingManager.ExitApp);
            CrashlyticsPRINOTRA ctlPRINOTRA = FindObjectOfType(typeof(CrashlyticsPRINOTRA)) as CrashlyticsPRINOTRA;
            if (ctlPRINOTRA != null)
            {
                ctlPRINOTRA.LogBackendError("Empty rival lineup", string.Empty);
            }
            return null;
        }

        CardData[] cardsAvailable = new CardData[8];
        cm.rivalLineupCards.Values.CopyTo(cardsAvailable, 0);
        // Despite the name, this holds the lowest cost seen so far. It starts at 999 so that the
        // first eligible card replaces it.
        int mostExpensive = 999;
        int cardIndexInCardsAvailable = -1;
        for (int i = 0; i < 8; i++)
        {
            // The strict less-than keeps the first of equally cheap cards; for example, with costs
            // 3,1,2,1, index 1 is chosen.
            if (cardsAvailable[i].mana < mostExpensive && !(cardsinHand.Contains(cardsAvailable[i])) && !IsPlayerOnField(cardsAvailable[i].id))
            {
                cardIndexInCardsAvailable = i;
                mostExpensive = cardsAvailable[i].mana;
            }
        }
        return cardsAvailable[cardIndexInCardsAvailable];
    }

    protected CardData GetLowestCostMagicCardNotInHand()
    {
        CardData[] magicCardsAvailable = new CardData[4];
        cm.rivalLineupMagicCards.Values.CopyTo(magicCardsAvailable, 0);
        int mostExpensive = 999;
        // Starts at slot 0, and unlike the player-card version, this does not check the field.
        int magicCardIndexInMagicCardsAvailable = 0;
        for (int i = 0; i < 4; i++)
        {
            if (magicCardsAvailable[i].mana < mostExpensive && !(magicCardsinHand.Contains(magicCardsAvailable[i])))
            {
                magicCardIndexInMagicCardsAvailable = i;
                mostExpensive = magicCardsAvailable[i].mana;
            }
        }
        return magicCardsAvailable[magicCardIndexInMagicCardsAvailable];
    }

    /// <summary>
    /// Tops the magic hand up to two random magic cards, rerolling any card already held.
    /// </summary>
    void DrawMagicCards()
    {
        CardData[] magicCardsAvailable = new CardData[4];
        cm.rivalLineupMagicCards.Values.CopyTo(magicCardsAvailable, 0);
        int value = 0;
        int magicCardsToDraw = 2 - magicCardsinHand.Count;
        for (int i= 0; i<magicCardsToDraw; i++)
        {
            value = UnityEngine.Random.Range(0, cm.rivalLineupMagicCards.Count);
            while (magicCardsinHand.Contains(magicCardsAvailable[value]))
            {
                value = UnityEngine.Random.Range(0, cm.rivalLineupMagicCards.Count);
            }
            magicCardsinHand.Add(magicCardsAvailable[value]);
        }
    }

    private void DestroyAllCards()
    {
        foreach (GameObject card in cardPool)
        {
            Destroy(card.transform.parent);
        }
    }

    /// <summary>
    /// Plays cards until ChoosePlay finds nothing worth playing. Mana is lowered after each play,
    /// so every later ChoosePlay rates against the smaller budget.
    /// </summary>
    protected virtual IEnumerator MakeCardPlays()
    {
        makingPlays = true;

        CardData cd = ChoosePlay();
        while (cd != null)
        {
            if (cd != null)
            {
                if (cd.isPlayer)
                {
                    // The player card goes to table position 0. The 0.4 s wait lets the token
                    // land, because PlaySkill relies on bm.lastPlayedToken.
                    gm.RemotelyPlayCard(cd, 0);
                    // ChoosePlay returns a copy of player cards, so this removal matches by id
                    // rather than by reference.
                    RemoveCardFromHand(cd);
                    if (cd.skill != null)
                    {
                        yield return new WaitForSeconds(0.4f);
                        PlaySkill(cd.skill);
                    }
                }
                else
                {
                    // Recomputes the rating with setTarget so that targetForMagic holds this
                    // card's best target, or null, which becomes id -1.
                    RateMagicCardPlay(cd, true);
                    int targetTokenId = -1;
                    if (targetForMagic != null)
                    {
                        targetTokenId = targetForMagic.id;

                    }
                    gm.RemotelyPlayMagicCard(cd.id, targetTokenId);
                    RemoveCardFromHand(cd);
                }
                mana -= cd.mana;
            }
            yield return new WaitForSeconds(timeBetweenPlays);
            cd = ChoosePlay();
        }
        makingPlays = false;
    }

    /// <summary>
    /// Uses the best single target if one exists, records the play, and fires the visual event from
    /// the last played token. Area skills with no single target hit all matching tokens with the
    /// last played token as source, and other skills apply through the game and board managers.
    /// </summary>
    protected virtual void PlaySkill(Skill s)
    {
        PlayerToken target = null;
        target = GetBestTargetForSkill(s);
        
        if (target != null)
        {
            s.ApplyEffects(target);
            GameRecorder.SendSkillPlayedEv(s.skillHolder.id, target.id);
            if (bm.lastPlayedToken != null)
            {
                GameEventManager.SkillPlayedEvent(bm.lastPlayedToken.transform.position, target.transform.position, s.GetSkillColor());
            }
            target.UpdateInterfaceData();
        }
        else
        {
            if (s.target == TargetType.AllEnemy || s.target == TargetType.AllFriendly)
            {
                s.ApplyEffects(s.GetMultipleTargets(bm, true), bm.GetTokenById(bm.lastPlayedToken.id), true);
            }
            else
            {
                s.ApplyEffects(gm, bm, bm.lastPlayedToken, true);
            }
        }
    }

    /// <summary>
    /// Attacks repeatedly until DoAttackMovement finds no attack. The first attack always happens.
    /// </summary>
    protected virtual IEnumerator MakeAttacks()
    {
        makingPlays = true;
        bool didAttack = DoAttackMovement();
         if (User.userDivision >= 9)
         {
             // In division 9 and above, it keeps attacking only while the user leads by at least
             // two. For example, with user 3 and bot 1 it continues; with user 2 and bot 1 it
             // stops.
             while (didAttack && (gm.userPlayer.score - 1) > gm.remotePlayer.score)
             {
                 yield return new WaitForSeconds(timeBetweenPlays);
                 didAttack = DoAttackMovement();
             }
         }
         else
         {
             while (didAttack)
             {
                 yield return new WaitForSeconds(timeBetweenPlays);
                 didAttack = DoAttackMovement();
             }
         }
        makingPlays = false;
    }

    /// <summary>
    /// Runs the bot's whole turn. It draws only if the hand is empty, plays cards, attacks, then
    /// plays and attacks a second time so that plays are re-rated against the board the attacks
    /// left. It refills the hands before ending the turn so the next turn starts with cards.
    /// </summary>
    IEnumerator OnTurnEndRoutine(Player player)
    {
        yield return new WaitForSeconds(timeBetweenPlays);
        if (CanPlay())
        {
            mana = player.maxMana;

            if (cardsinHand.Count <= 0)
            {
                DrawCards();
                DrawMagicCards();
            }

            ResetCanAttack();
            StartCoroutine(MakeCardPlays());
            yield return new WaitUntil(() => { return !makingPlays; });

            StartCoroutine(MakeAttacks());
            yield return new WaitUntil(() => { return !makingPlays; });

            StartCoroutine(MakeCardPlays());
            yield return new WaitUntil(() => { return !makingPlays; });

            StartCoroutine(MakeAttacks());
            yield return new WaitUntil(() => { return !makingPlays; });

            yield return new WaitForSeconds(timeBetweenPlays);
            DestroyAllCards();
            DrawCards();
            DrawMagicCards();
            EndTurn();
        }
        else
        {
            yield return null;
        }
    }

    public virtual void EndTurn()
    {
        // The remote flag is raised only for the duration of gm.EndTurn and cleared right after.
        net.endTurnRemote = true;
        gm.EndTurn();
        net.endTurnRemote = false;
    }

    protected virtual bool CanPlay()
    {
        return gm.isBotGame && !gm.gameEnded && !gm.isMulliganInProgress;
    }

    void OnTurnEnd(Player player, int turnNumber)
    {
        // The bot acts only after the user's turn ends, outside a mulligan, and not when the
        // second half is about to start.
        if (player is UserPlayer && !gm.isMulliganInProgress && !gm.ShouldStartSecondHalf())
        {
            StartCoroutine(OnTurnEndRoutine(player));
        }
    }

    void ResetCanAttack()
    {
        // Re-enables every rival token that is present at the start of the bot's turn, skipping
        // empty slots.
        PlayerToken[] tokens = bm.GetRivalTokens();
        foreach (PlayerToken single in tokens)
        {
            if (single != null)
            {
                single.SetCanAttack(true);
                single.SetAttackedThisTurn(false);
            }
        }
    }
    protected virtual List<CardData> GetCardsInHand()
    {
        return cardsinHand;
    }
    protected bool IsPlayerOnField(int id)
    {
        return bm.UserHasPlayerOnField(gm.remotePlayer, id);
    }

    protected List<CardData> GetMagicCardsInHand()
    {
        return magicCardsinHand;
    }


    /// <summary>
    /// bestRate starts at 0, so only strictly positive ratings qualify. On ties the earlier card
    /// wins, and player cards are scanned first, so a magic card needs a strictly higher rating to
    /// beat one.
    /// </summary>
    public virtual CardData ChoosePlay()
    {
        float bestRate = 0;
        float count = -1;
        CardData bestChoice = null;
        foreach (CardData c in cardsinHand)
        {
            count = RateCardPlay(c);
            if (count > bestRate)
            {
                 bestRate = count;
                 bestChoice = c;
            }
        }
        foreach (CardData c in magicCardsinHand)
        {
            count = RateMagicCardPlay(c);
            if (count > bestRate)
            {
                bestRate = count;
                bestChoice = c;
            }
        }


        if (bestChoice != null)
        {
            if (bestChoice.isPlayer)
            {
                // Player cards are handed out as new CardData built from the hand entry, while
                // magic cards are returned as the hand instance itself.
                return new CardData(bestChoice);
            }
            return bestChoice;
        }

        return null;
    }

    /// <summary>
    /// Ignores null and removes only the first entry with a matching id from the list that fits the
    /// card kind.
    /// </summary>
    protected void RemoveCardFromHand(CardData cd)
    {
        if (cd == null)
        {
            return;
        }

        if (cd.isPlayer)
        {
            for (int i = 0; i < cardsinHand.Count; i++)
            {
                if (cardsinHand[i] != null && cardsinHand[i].id == cd.id)
                {
                    cardsinHand.Remove(cardsinHand[i]);
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < magicCardsinHand.Count; i++)
            {
                if (magicCardsinHand[i] != null && magicCardsinHand[i].id == cd.id)
                {
                    magicCardsinHand.Remove(magicCardsinHand[i]);
                    break;
                }
            }
        }
    }

    protected void RemoveAllCardsFromHand()
    {
        cardsinHand.Clear();
        magicCardsinHand.Clear();
    }

    /// <summary>
    /// Issues at most one attack per call and returns whether it did. bestAtkValue starts at -1, so
    /// any pair or keeper scoring above -1 in the first pass qualifies.
    /// </summary>
    protected bool DoAttackMovement()
    {

        PlayerToken[] Rtokens = bm.GetRivalTokens();
        PlayerToken[] Utokens = bm.GetUserTokens();

        float bestAtkValue = -1;
        float atkValue = 0;

        PlayerToken bestDefender = null;
        PlayerToken bestAttacker = null;
        bool bestIsKeeper = false;

        //primera vuelta, dar valor(id) a los ataques, elegir atacante
        foreach (PlayerToken atkToken in Rtokens)
        {
            if (atkToken == null)
            {
                continue;
            }
            foreach (PlayerToken defToken in Utokens)
            {
                if (defToken == null)
                {
                    continue;
                }
                if (atkToken.CanAttack() && bm.CanBeAttackedByBot(defToken))
                {
                    atkValue = GetAttackValue(atkToken, defToken);
                    if (atkValue > bestAtkValue)
                    {
                        bestAtkValue = atkValue;
                        bestAttacker = atkToken;
                        bestDefender = defToken;
                        bestIsKeeper = false;
                    }
                }
            }
            if (atkToken.CanAttack() && bm.CanAttackKeeperBot())
            {
                atkValue = GetKeeperAttackValue(atkToken);
                if (atkValue > bestAtkValue)
                {
                    bestAtkValue = atkValue;
                    bestIsKeeper = true;
                    bestAttacker = atkToken;
                }
            }
        }
        //si el mejor ataque tuvo sentido se ejecuta
        if (bestAttacker != null)
        {
            if (bestIsKeeper)
            {
                gm.AttackKeeperFromRemote(bestAttacker.id);
            }
            else
            {
                gm.AttackFromRemote(bestAttacker.id, bestDefender.id);
            }
            return true;
        }

        //segunda vuelta, valorar galo provocar ataques, elegir atacante
        foreach (PlayerToken atkToken in Rtokens)
        {
            if (atkToken == null)
            {
                continue;
            }
            foreach (PlayerToken defToken in Utokens)
            {
                if (defToken == null)
                {
                    continue;
                }
                if (atkToken.CanAttack() && bm.CanBeAttackedByBot(defToken))
                {
                    atkValue = GetAttackValue(atkToken, defToken, true);
                    if (atkValue > bestAtkValue)
                    {
                        bestAtkValue = atkValue;
                        bestAttacker = atkToken;
                        bestDefender = defToken;
                        bestIsKeeper = false;
                    }
                }
            }
            if (atkToken.CanAttack() && bm.CanAttackKeeperBot())
            {
                atkValue = GetKeeperAttackValue(atkToken);
                if (atkValue > bestAtkValue)
                {
                    bestAtkValue = atkValue;
                    bestIsKeeper = true;
                    bestAttacker = atkToken;
                }
            }
        }
        //si el mejor ataque tuvo sentido se ejecuta
        if (bestAttacker != null)
        {
            if (bestIsKeeper)
            {
                gm.AttackKeeperFromRemote(bestAttacker.id);
            }
            else
            {
                gm.AttackFromRemote(bestAttacker.id, bestDefender.id);
            }
            return true;
        }


        return false;//no attacks
    }

    /// <summary>
    /// Scores an attack from the attacker's point of view: kills gain, trades lose, and overkill is
    /// damped.
    /// </summary>
    private float GetAttackValue(PlayerToken attacker, PlayerToken defender, bool secondPass = false)
    {
        float value = 0;
        bool defDies = false;
        if (attacker.data.attack >= defender.data.defense)
        {
            defDies = true;
            // A kill is worth 1.3 times the defender's attack; for example, a defender with 3
            // attack gives 3.9.
            value += defender.data.attack + defender.data.attack * 0.3f;
        }
        else
        {
            // Without a kill, the score is the attack difference; for example, attack 2 against
            // attack 4 gives -2.
            value += attacker.data.attack - defender.data.attack;
        }
        if (defender.data.attack >= attacker.data.defense)
        {
            // If the defender's attack kills the attacker, the score drops by half the attacker's
            // attack plus defense.
            value -= (attacker.data.defense + attacker.data.attack) / 2f;
        }
        else if (defDies)
        {
            // A clean kill is divided by 1 plus half the overkill. For example, a 5/4 attacker
            // against a 3/3 defender gives 3.9 / (1 + 2/2) = 1.95.
            value /= 1f + ((attacker.data.attack - defender.data.defense) / 2f);
        }

        if (defender.IsTaunt())
        {
            if (secondPass)
            {
                value *= -1;
                value += 100;
            }
            else
            {
                value += 2;
            }
        }
        return value;
    }

    /// <summary>
    /// A lethal hit scores 10 plus 5/(1+overkill); for example, attack 4 against health 3 gives
    /// 12.5, and exact lethal gives 15. When remoteTurnsLeft is 0, it scores attack times 5.5;
    /// otherwise it scores attack divided by 1.2.
    /// </summary>
    private float GetKeeperAttackValue(PlayerToken attacker)
    {
        float value = 0;

        if (attacker.data.attack >= gm.userKeeper.GetHealth())
        {
            value = 10;
            value += 5f / (1f + (attacker.data.attack - gm.userKeeper.GetHealth()));
        }
        else if (gm.remoteTurnsLeft == 0)
        {
            value = attacker.data.attack * 5.5f;
        }
        else
        {
            value = attacker.data.attack / 1.2f;
        }
        return value;
    }

    /// <summary>
    /// Area skills return null so that PlaySkill applies them to all targets, and OnPlay skills
    /// target the token just played. For any other skill, it returns the token with the highest
    /// strictly positive RateTarget, skipping the just-played rival token.
    /// </summary>
    public PlayerToken GetBestTargetForSkill(Skill skill)
    {

        if (skill.target == TargetType.AllEnemy || skill.target == TargetType.AllFriendly)
        {
            return null;
        }

        PlayerToken bestTarget = null;

        if (skill.target == TargetType.OnPlay)
        {
            return bm.lastPlayedToken;
        }
        
        if (skill != null)
        {
            float rate = -1;
            float bestRate = 0;
            PlayerToken[] Rtokens = bm.GetRivalTokens();
            PlayerToken[] Utokens = bm.GetUserTokens();
            foreach (PlayerToken token in Rtokens)
            {
                if (token != bm.lastPlayedToken && skill.CanTargetBot(token) && skill.CanApplyAnyEffect(token))
                {
                    rate = skill.RateTarget(token);
                    if (rate > bestRate)
                    {
                        bestRate = rate;
                        bestTarget = token;
                    }
                }
            }

            foreach (PlayerToken token in Utokens)
            {

                if (skill.CanTargetBot(token) && skill.CanApplyAnyEffect(token))
                {
                    rate = skill.RateTarget(token);
                    if (rate > bestRate)
                    {
                        bestRate = rate;
                        bestTarget = token;
                    }
                }
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// Returns 0 when the card is unaffordable, when the bot cannot place a player, or when the
    /// card is already on the field.
    /// </summary>
    public float RateCardPlay(CardData c)
    {
        float rate = 0;

        if (c.mana > mana)
        {
            return rate;
        }

        if (!bm.IsCanBotPlayPlayer())
        {
            return rate;
        }

        if (IsPlayerOnField(c.id))
        {
            return rate;
        }

        // Only defense is divided by cost; for example, 3 attack, 4 defense and cost 2 give 3 + 2
        // = 5.
        rate = c.attack + c.defense / c.mana;

        if (c.skill != null )
        { 
            PlayerToken[] Rtokens = bm.GetRivalTokens();
            PlayerToken[] Utokens = bm.GetUserTokens();
            int rateToken = 0;
            int bestToken = 0;
            foreach (PlayerToken token in Rtokens)
            {
                if ( c.skill.CanTargetBot(token) && c.skill.CanApplyAnyEffect(token))
                {
                    rateToken = c.skill.RateTarget(token);
                    if (rateToken > bestToken)
                    {
                        bestToken = rateToken;
                    }
                }
            }
            foreach (PlayerToken token in Utokens)
            {

                if ( c.skill.CanTargetBot(token)  && c.skill.CanApplyAnyEffect(token))
                {
                    rateToken = c.skill.RateTarget(token);
                    if (rateToken > bestToken)
                    {
                        bestToken = rateToken;
                    }
                }
            }
            // Also rates the skill with no target, which covers untargeted skills. bestToken
            // starts at 0, so negative ratings add nothing.
            rateToken = c.skill.RateTarget(null);//para todos los que no sean con target
            if (rateToken > bestToken)
            {
                bestToken = rateToken;
            }
            rate += bestToken;
        }
        if (debug)
        {
            Debug.Log("Card rate: " + rate);
        }
        return rate;
    }

    /// <summary>
    /// Rates a magic card by its best target rating alone, with no base value. The local cm shadows
    /// the CollectionManager field, and the temporary card object is destroyed on both exits after
    /// it is created.
    /// </summary>
    public float RateMagicCardPlay(CardData c,bool setTarget=false)
    {
        float rate = 0;
        GameObject go = null;
        CardMagic cm = null;
        if (debug)
        {
            Debug.Log("magic: " + c.name);
        }
        if (c.mana > mana)
        {
            return rate;
        }

        // A temporary CardMagic is built from the hand prefab so that its CanBePlayed and
        // targeting rules can be queried.
        go = Instantiate(hm.GetMagicPrefab(), transform.position, Quaternion.identity);
        cm = go.GetComponentInChildren<CardMagic>();
        cm.Init(FindObjectOfType<GameManager>().remotePlayer, c);

        if (!cm.CanBePlayed(gm.remotePlayer))
        {
            Destroy(go);
            return rate;
        }

        PlayerToken[] Rtokens = bm.GetRivalTokens();
        PlayerToken[] Utokens = bm.GetUserTokens();
        int rateToken = 0;
        int bestToken = 0;
        PlayerToken bestTok = null;
        foreach (PlayerToken token in Rtokens)
        {
            if (cm.CanTargetBot(token) && c.skill.CanApplyAnyEffect(token))
            {
                rateToken = cm.RateTarget(token);
                if (rateToken > bestToken)
                {
                    bestToken = rateToken;
                    bestTok = token;
                }
            }
        }
        foreach (PlayerToken token in Utokens)
        {

            if (cm.CanTargetBot(token) && c.skill.CanApplyAnyEffect(token))
            {
                rateToken = cm.RateTarget(token);
                if (rateToken > bestToken)
                {
                    bestToken = rateToken;
                    bestTok = token;
                }
            }
        }
        rateToken = cm.RateTarget(null);//para todos los que no sean con target
        if (rateToken > bestToken)
        {
            bestToken = rateToken;
        }
        if (debug)
        {
            if(bestTok != null)
                Debug.Log("Magic rate: " + bestToken + " # card: " + cm.data.name + " # target: " + bestTok.data.name);
            else
                Debug.Log("Magic rate: " + bestToken + " # card: " + cm.data.name + " # target: NONE");
        }

        // With setTarget, the best token is stored even when it is null, so an untargeted play
        // clears any earlier target.
        if (setTarget)
        {
            targetForMagic = bestTok;
        }
        Destroy(go);
        return bestToken;
    }

    /// <summary>
    /// Scans the user's tokens, skipping empty slots.
    /// </summary>
    private int HighestDefenseOnBoard()
    {
        PlayerToken[] tokensUser = bm.GetUserTokens();
        int highestDef = 0;
        foreach (PlayerToken token in tokensUser)
        {
            if (token != null)
            {
                if (token.data.defense > highestDef)
                {
                    highestDef = token.maxDefense;
                }
            }
        }
        return highestDef;
    }

    private int HighestAttackOnBoard()
    {
        PlayerToken[] tokensUser = bm.GetUserTokens();
        int highestAttack = 0;
        foreach (PlayerToken token in tokensUser)
        {
            if (token != null)
            {
                if (token.data.attack > highestAttack)
                {
                    highestAttack = token.data.attack;
                }
            }
        }
        return highestAttack;
    }

    /// <summary>
    /// Divides by the array length, empty slots included, using integer division; for example,
    /// defenses summing to 7 over 3 slots give 2.
    /// </summary>
    private int AverageDefenseOnBoard()
    {
        PlayerToken[] tokensUser = bm.GetUserTokens();

        if (tokensUser == null)
        {
            return 0;
        }
        int value = 0;
        foreach (PlayerToken token in tokensUser)
        {
            if (token != null)
            {
                value += token.maxDefense;
            }
        }
        return value/ tokensUser.Length;
    }

    private int AverageAttackOnBoard()
    {
        PlayerToken[] tokensUser = bm.GetUserTokens();

        if (tokensUser == null)
        {
            return 0;
        }
        int value = 0;
        foreach (PlayerToken token in tokensUser)
        {
            if (token != null)
            {
                value += token.data.attack;
            }
        }
        return value / tokensUser.Length;
    }
}
