/*
 * A Unity component for one card's token on the board. It keeps the live stats in data beside
 * actualData, a second CardData built from the same card, draws both numbers as digit sprites, and
 * animates movement, scale, outlines and sprite sorting. Init has to run first: it finds the
 * GameManager that OnTurnEnd reads, loads the self-targeted skill effects, builds both stat
 * objects and records the base scales that Update lerps between. MoveTo starts a journey, Update
 * advances it each frame and StopMoving ends it. Once defense falls to zero or below,
 * UpdateInterfaceData starts Die, which removes the token from its cell and destroys it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using AssemblyCSharp;

public class PlayerToken : MonoBehaviour
{

    /// <summary>
    /// True while a MoveTo journey is pending. StopMoving clears it, and it also decides whether
    /// StopMoving snaps the token to finalPosition.
    /// </summary>
    private bool finalDrag;
    private Vector3 finalPosition;
    /// <summary>
    /// Base movement rate. MoveTo sets it to 50 or 150, and the two scale lerps also use speed / 10
    /// as their rate.
    /// </summary>
    private float speed = 150f;
    public Player owner;
    public bool isProtected;
    public GameObject childObj;

    /// <summary>
    /// initialPos, startTime and journeyLength describe the current journey. MoveTo sets them and
    /// LerpTowardsPosition reads them.
    /// </summary>
    private Vector3 initialPos;
    private float startTime;
    private float journeyLength;
    /// <summary>
    /// Base for the extra speed LerpTowardsPosition adds as the token nears its target.
    /// </summary>
    private float maxAcceleration = 15.1f;
    private float acceleration = 0;

    public bool isAttackMovement;

    /// <summary>
    /// data is the live, changing stats. actualData is the baseline: attack digits turn green when
    /// data is above it and red when below it.
    /// </summary>
    public CardData data;
    public CardData actualData;

    /// <summary>
    /// Effects aimed at this token itself. ProcessSkill scans this list for HasteEffect.
    /// </summary>
    protected List<StateEffectBase> effectList = new List<StateEffectBase>();
    private Card cardOverlay;
    public GameObject cardPrefab;
    private Cell cellContained;
    public int id;

    public GameObject outlineObject;
    public GameObject importantOutlineObject;
    public GameObject tauntObject;

    public Gradient enemyTokenOutlineGradient;
    public Gradient enemyTokenTargetableGradient;
    public Gradient userTokenAvailableGradient;
    public Gradient userTokenTargetableGradient;

    private bool canAttack = false;
    private int tablePosition;
    /// <summary>
    /// Cap that HealDamage clamps to. Defense overtime raises it, and defense digits turn red while
    /// below it.
    /// </summary>
    public int maxDefense;

    /// <summary>
    /// Z values for the attack animation: overHeight for the flight to the target, normalHeight for
    /// the return.
    /// </summary>
    private float overHeight = 87f;
    private float normalHeight = 90f;

    private float initialZ;

    /// <summary>
    /// Chooses which scale lerp Update runs: toward finalScale when true, back to initialScale when
    /// false.
    /// </summary>
    private bool isBigger = false;
    private Vector3 initialScale;
    private Vector3 finalScale;

    private Vector3 initialScaleOutline;
    private Vector3 finalScaleOutline;
    private const float selectedScaleFactor = 1.2f;
    /// <summary>
    /// Amount every sorting order shifts when the token is raised or lowered. Raises and lowerings
    /// must pair up, or the layers drift.
    /// </summary>
    private int importanceFactor = 10;

    public Animator anim;
    public GameObject zzzObject;
    public GameObject deathIcon;

    public SpriteRenderer attackValue;
    public SpriteRenderer attackValue_1;
    public SpriteRenderer attackValue_2;
    public SpriteRenderer defenseValue;
    public SpriteRenderer defenseValue_1;
    public SpriteRenderer defenseValue_2;
    public SpriteRenderer face;
    public SpriteRenderer baseRarity;
    public SpriteRenderer shirt;
    public SpriteRenderer attackBG;
    public SpriteRenderer defenseBG;

    protected bool isBlocked = false;
    protected bool isImportant = false;
    protected bool underBackground = false;
    /// <summary>
    /// While true, the layer methods refuse to lower the token, so it stays drawn above others for
    /// the whole attack animation.
    /// </summary>
    protected bool isAttackingRoutine = false;

    protected bool attackedThisTurn = false;
    public bool hasDoubleStrike = false;
    public bool hasHaste = false;
    public bool hasTaunt = false;
    public bool isFrozen = false;
    public int defenseOverTimeAmount = 0;
    public int attackOverTimeAmount = 0;
    private bool isSpawnMove = false;
    private bool isDying = false;

    public GameObject doubleStrikeEffect;
    public GameObject silencedEffect;
    public GameObject frozenEffect;
    public GameObject defenseOvertimeEffect;
    public GameObject attackOvertimeEffect;

    private GameManager gm;


    void OnEnable()
    {
        // EndTurn is a static event, so the handler is removed in OnDisable; otherwise a disabled
        // or destroyed token would keep receiving turn ends.
        GameEventManager.EndTurn += OnTurnEnd;
    }


    void OnDisable()
    {
        GameEventManager.EndTurn -= OnTurnEnd;
    }

    /// <summary>
    /// Runs on every turn end. Frozen effects are shown, and a remote token's freeze is lifted when
    /// the user ends a turn in a non-bot game. Overtime bonuses apply only when the opposing side
    /// ends its turn: a user token with attackOverTimeAmount 2 and attack 3 reaches attack 5 when
    /// the remote player ends a turn.
    /// </summary>
    private void OnTurnEnd(Player playerEndingTurn, int number)
    {
        anim.enabled = false;
        zzzObject.SetActive(false);
        frozenEffect.SetActive(isFrozen);
        if (!gm.isBotGame && playerEndingTurn is UserPlayer && owner is RemotePlayer && isFrozen)
        {
            isFrozen = false;
        }
        if (owner is UserPlayer && playerEndingTurn is RemotePlayer)
        {
            ApplyAttackOvertimeEffect();
            ApplyDefenseOvertimeEffect();
        }
        if (owner is RemotePlayer && playerEndingTurn is UserPlayer)
        {
            ApplyAttackOvertimeEffect();
            ApplyDefenseOvertimeEffect();
        }
    }

    /// <summary>
    /// Raising data.attack above actualData.attack makes UpdateInterfaceData draw the attack in
    /// green.
    /// </summary>
    private void ApplyAttackOvertimeEffect()
    {
        if (attackOverTimeAmount > 0)
        {
            data.attack += attackOverTimeAmount;
            GameEventManager.CardSkillTriggeredEvent(new AttackOvertimeEffect(SkillType.Passive), transform.position);
            UpdateInterfaceData();
        }
    }

    private void ApplyDefenseOvertimeEffect()
    {
        // The cap is raised before healing so the new points are not clipped by the old cap. With
        // maxDefense 4, defense 2 and amount 1, the cap becomes 5 and defense 3.
        if (defenseOverTimeAmount > 0)
        {
            maxDefense += defenseOverTimeAmount;
            HealDamage(defenseOverTimeAmount);
            GameEventManager.CardSkillTriggeredEvent(new DefenseOvertimeEffect(SkillType.Passive), transform.position);
            UpdateInterfaceData();
        }
    }


    public void SetDeathIconActive(bool active = false)
    {
        // A null deathIcon is ignored, and SetActive is only called when the state actually
        // changes.
        if (deathIcon != null)
            if (active != deathIcon.GetActive())
                deathIcon.SetActive(active);
    }

    public void SetBlocked(bool blocked = true)
    {
        isBlocked = blocked;
    }

    public bool IsBlocked()
    {
        return isBlocked;
    }

    /// <summary>
    /// Lets the token attack right away unless it already attacked this turn or is frozen, and
    /// hides the sleep marker.
    /// </summary>
    public void GainHaste()
    {
        hasHaste = true;
        if (!attackedThisTurn && !isFrozen)
        {
            canAttack = true;
        }
        zzzObject.SetActive(false);
    }

    /// <summary>
    /// Order matters here. ProcessSkill runs before the hasHaste check, and the dizzy coroutine
    /// starts unless haste was already granted. data and actualData are built separately from d.
    /// The shirt sprite depends on whether the owner is the user or not. Scales are captured from
    /// the current transform, with the selected scale 1.2 times larger.
    /// </summary>
    public void Init(CardData d, Texture2D t, Player owner)
    {
        this.gm = FindObjectOfType<GameManager>();
        anim.enabled = false;
        zzzObject.SetActive(false);
        ProcessSkill(d.skill);
        if (!hasHaste)
        {
            StartCoroutine(SetDizzyState());
        }

        this.data = new CardData(d);
        this.actualData = new CardData(d);
        this.owner = owner;

        Sprite sprite = CardImageHelper.GetPlayerSprite(d.id);

        Sprite rarityBgSprite = Resources.Load<Sprite>("PlayerImages/base_" + (int)d.rarity);

        string originTeamFileName = string.Empty;
        if (owner is UserPlayer)
        {
            originTeamFileName = "jersey_home";
        }
        else
        {
            originTeamFileName = "jersey_away";
        }

        Sprite shirtSprite = Resources.Load<Sprite>("PlayerImages/" + originTeamFileName);

        face.sprite = sprite;
        shirt.sprite = shirtSprite;
        baseRarity.sprite = rarityBgSprite;

        SetNumbersTextures();

        // The starting defense becomes the healing cap.
        maxDefense = data.defense;
        initialScale = transform.localScale;
        finalScale = transform.localScale * selectedScaleFactor;
        initialScaleOutline = outlineObject.transform.localScale;
        finalScaleOutline = outlineObject.transform.localScale * selectedScaleFactor;

        UpdateInterfaceData();
    }

    /// <summary>
    /// Only skills aimed at the token's own side add effects. The haste scan then covers the whole
    /// list, including effects added earlier through ApplyEffect.
    /// </summary>
    protected void ProcessSkill(Skill s)
    {
        if (s != null)
        {
            if (s.target == TargetType.Own)
            {
                effectList.AddRange(s.effectList);
            }
        }
        foreach (StateEffectBase effect in effectList)
        {
            if (effect is HasteEffect)
            {
                canAttack = true;
            }
        }
    }

    public void ApplyEffect(StateEffectBase effect)
    {
        effectList.Add(effect);
    }

    /// <summary>
    /// True only for skills aimed at a friendly or enemy target. A null skill or one targeting Own
    /// returns false.
    /// </summary>
    public bool HasSkillToTarget()
    {
        if (data.skill != null)
        {
            if (data.skill.target == TargetType.Friendly || data.skill.target == TargetType.Enemy)
            {
                return true;
            }
        }
        return false;
    }

    public Skill GetSkill()
    {
        return data.skill;
    }

    public bool IsTaunt()
    {
        return hasTaunt;
    }

    /// <summary>
    /// Redraws the digits, shows or hides the taunt marker, and starts death when defense is zero
    /// or below. Die ignores repeat calls, so calling this again is harmless.
    /// </summary>
    public void UpdateInterfaceData()
    {
        SetNumbersTextures();
        if (IsTaunt())
        {
            tauntObject.SetActive(true);
        }
        else
        {
            tauntObject.SetActive(false);
        }
        if (data.defense <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// isImportant stops a second raise, so repeated calls lift the token only once.
    /// </summary>
    public void SetInterfaceLayersToImportant()
    {
        if (!isImportant)
        {
            isImportant = true;
            face.sortingOrder += importanceFactor;
            attackValue.sortingOrder += importanceFactor;
            attackValue_1.sortingOrder += importanceFactor;
            attackValue_2.sortingOrder += importanceFactor;
            attackValue_2.sortingOrder += importanceFactor;
            defenseValue.sortingOrder += importanceFactor;
            defenseValue_1.sortingOrder += importanceFactor;
            defenseValue_2.sortingOrder += importanceFactor;
            defenseBG.sortingOrder += importanceFactor;
            attackBG.sortingOrder += importanceFactor;
            shirt.sortingOrder += importanceFactor;
            baseRarity.sortingOrder += importanceFactor;
            tauntObject.GetComponent<SpriteRenderer>().sortingOrder += importanceFactor;
            importantOutlineObject.GetComponent<SpriteRenderer>().sortingOrder += importanceFactor;
        }
    }

    public void SetInterfaceLayersToNotImportant(bool force = false)
    {
        // Lowering is held back during an attack routine or spawn move unless force is set, and
        // even with force it needs isImportant.
        if ((isImportant && !isAttackingRoutine && !isSpawnMove) || (isImportant && force))
        {
            isImportant = false;
            face.sortingOrder -= importanceFactor;
            attackValue.sortingOrder -= importanceFactor;
            attackValue_1.sortingOrder -= importanceFactor;
            attackValue_2.sortingOrder -= importanceFactor;
            attackValue_2.sortingOrder -= importanceFactor;
            defenseValue.sortingOrder -= importanceFactor;
            defenseValue_1.sortingOrder -= importanceFactor;
            defenseValue_2.sortingOrder -= importanceFactor;
            defenseBG.sortingOrder -= importanceFactor;
            attackBG.sortingOrder -= importanceFactor;
            shirt.sortingOrder -= importanceFactor;
            baseRarity.sortingOrder -= importanceFactor;
            tauntObject.GetComponent<SpriteRenderer>().sortingOrder -= importanceFactor;
            importantOutlineObject.GetComponent<SpriteRenderer>().sortingOrder -= importanceFactor;
        }
    }

    /// <summary>
    /// underBackground is a separate flag from isImportant, so the shifts stack. A token that is
    /// important and under background ends at its original sorting order.
    /// </summary>
    public void SetInterfaceLayersToUnderBackground()
    {
        if (!underBackground && !isAttackingRoutine)
        {
            underBackground = true;
            face.sortingOrder -= importanceFactor;
            attackValue.sortingOrder -= importanceFactor;
            attackValue_1.sortingOrder -= importanceFactor;
            attackValue_2.sortingOrder -= importanceFactor;
            attackValue_2.sortingOrder -= importanceFactor;
            defenseValue.sortingOrder -= importanceFactor;
            defenseValue_1.sortingOrder -= importanceFactor;
            defenseValue_2.sortingOrder -= importanceFactor;
            defenseBG.sortingOrder -= importanceFactor;
            attackBG.sortingOrder -= importanceFactor;
            shirt.sortingOrder -= importanceFactor;
            baseRarity.sortingOrder -= importanceFactor;
            tauntObject.GetComponent<SpriteRenderer>().sortingOrder -= importanceFactor;
            importantOutlineObject.GetComponent<SpriteRenderer>().sortingOrder -= importanceFactor;
        }
    }

    public void SetInterfaceLayersToNormalLayer()
    {
        // Undoes SetInterfaceLayersToUnderBackground, and like it does nothing during an attack
        // routine.
        if (underBackground && !isAttackingRoutine)
        {
            underBackground = false;
            face.sortingOrder += importanceFactor;
            attackValue.sortingOrder += importanceFactor;
            attackValue_1.sortingOrder += importanceFactor;
            attackValue_2.sortingOrder += importanceFactor;
            attackValue_2.sortingOrder += importanceFactor;
            defenseValue.sortingOrder += importanceFactor;
            defenseValue_1.sortingOrder += importanceFactor;
            defenseValue_2.sortingOrder += importanceFactor;
            defenseBG.sortingOrder += importanceFactor;
            attackBG.sortingOrder += importanceFactor;
            shirt.sortingOrder += importanceFactor;
            baseRarity.sortingOrder += importanceFactor;
            tauntObject.GetComponent<SpriteRenderer>().sortingOrder += importanceFactor;
            importantOutlineObject.GetComponent<SpriteRenderer>().sortingOrder += importanceFactor;
        }
    }

    /// <summary>
    /// All six digit renderers are cleared first so no digit from an earlier two-digit value stays
    /// visible. Values below 10 use the single renderer; larger values are split into tens and
    /// units, so 23 draws 2 and 3. Exceptions from the sprite helper are logged, not thrown.
    /// </summary>
    private void SetNumbersTextures()
    {
        attackValue.sprite = null;
        attackValue_1.sprite = null;
        attackValue_2.sprite = null;
        defenseValue.sprite = null;
        defenseValue_1.sprite = null;
        defenseValue_2.sprite = null;
        try
        {
			// Attack colour compares against actualData: equal draws normal digits, higher draws
			// green and lower draws red.
			if (data.attack == actualData.attack)
			{
				if (data.attack < 10)
				{
					attackValue.sprite = NumberSpritesHelper.GetNumberSprite(data.attack);
				}
				else
				{
					attackValue_1.sprite = NumberSpritesHelper.GetNumberSprite(data.attack / 10);
					attackValue_2.sprite = NumberSpritesHelper.GetNumberSprite(data.attack % 10);
				}
			}
			else if (data.attack > actualData.attack)
			{
				if (data.attack < 10)
				{
					attackValue.sprite = NumberSpritesHelper.GetGreenNumberSprite(data.attack);
				}
				else
				{
					attackValue_1.sprite = NumberSpritesHelper.GetGreenNumberSprite(data.attack / 10);
					attackValue_2.sprite = NumberSpritesHelper.GetGreenNumberSprite(data.attack % 10);
				}
			}
			else if (data.attack < actualData.attack)
			{
				if (data.attack < 10)
				{
					attackValue.sprite = NumberSpritesHelper.GetRedNumberSprite(data.attack);
				}
				else
				{
					attackValue_1.sprite = NumberSpritesHelper.GetRedNumberSprite(data.attack / 10);
					attackValue_2.sprite = NumberSpritesHelper.GetRedNumberSprite(data.attack % 10);
				}
			}

			// Defense is red whenever it is below maxDefense, normal when it equals both the cap
			// and the baseline, and green when above the baseline.
			if (data.defense < maxDefense)
			{
				if (data.defense < 10)
				{
					defenseValue.sprite = NumberSpritesHelper.GetRedNumberSprite(data.defense);
				}
				else
				{
					defenseValue_1.sprite = NumberSpritesHelper.GetRedNumberSprite(data.defense / 10);
					defenseValue_2.sprite = NumberSpritesHelper.GetRedNumberSprite(data.defense % 10);
				}
			}
			else if (data.defense == maxDefense && data.defense == actualData.defense)
			{
				if (data.defense < 10)
				{
					defenseValue.sprite = NumberSpritesHelper.GetNumberSprite(data.defense);
				}
				else
				{
					defenseValue_1.sprite = NumberSpritesHelper.GetNumberSprite(data.defense / 10);
					defenseValue_2.sprite = NumberSpritesHelper.GetNumberSprite(data.defense % 10);
				}
			}
			else if (data.defense > actualData.defense)
			{
				if (data.defense < 10)
				{
					defenseValue.sprite = NumberSpritesHelper.GetGreenNumberSprite(data.defense);
				}
				else
				{
					defenseValue_1.sprite = NumberSpritesHelper.GetGreenNumberSprite(data.defense / 10);
					defenseValue_2.sprite = NumberSpritesHelper.GetGreenNumberSprite(data.defense % 10);
				}
			}
		}
		catch (Exception ex)
		{
            Debug.Log(ex.ToString());
		}
    }

    /// <summary>
    /// Waits one second, then shows the sleep marker and animation only if the token still cannot
    /// attack.
    /// </summary>
    IEnumerator SetDizzyState()
    {
        yield return new WaitForSeconds(1f);
        if (!canAttack)
        {
            zzzObject.SetActive(true);
            anim.enabled = true;
        }
    }

    /// <summary>
    /// Plain repositioning moves at 50; attack and spawn moves go at 150. isSpawnMovement defaults
    /// to true, so a slow move needs an explicit false. StopMoving first ends any running journey.
    /// </summary>
    public void MoveTo(Vector3 pos, bool attackMovement = false, bool isSpawnMovement = true)
    {
        if (!attackMovement && !isSpawnMovement)
        {
            speed = 50f;
        }
        else
        {
            speed = 150f;
        }
        StopMoving();

        this.finalDrag = true;
        this.finalPosition = pos;
        this.isSpawnMove = isSpawnMovement;
        this.initialPos = transform.position;
        this.startTime = Time.time;
        this.journeyLength = Vector3.Distance(this.initialPos, pos);
        this.acceleration = 15;
        this.isAttackMovement = attackMovement;

        // Attack and spawn moves raise the token's layers; StopMoving lowers them again when the
        // move finishes.
        if (attackMovement || isSpawnMovement)
        {
            SetInterfaceLayersToImportant();
        }
    }

    public void setFinalPosition(Vector3 pos)
    {
        finalPosition = pos;
    }

    /// <summary>
    /// Uses an exact Vector3.Equals comparison against the target, and attack moves are excluded
    /// because isMovingToAttack handles them.
    /// </summary>
    private bool isMovingToPosition()
    {
        return !finalPosition.Equals(transform.position) && finalDrag && !isAttackMovement;
    }

    private bool isMovingToAttack()
    {
        // An attack move counts as finished within 20 units of the target, so StopMoving never
        // snaps it onto the target.
        return isAttackMovement && !(Vector3.Distance(finalPosition, transform.position) < 20);
    }

    private void LerpTowardsPosition()
    {

        // Acceleration grows as the remaining distance shrinks. With journeyLength 100 and 50
        // already covered, it is 15.1 × 100 / 50 = 30.2.
        float distCovered = Vector3.Distance(this.initialPos, transform.position);

        this.acceleration = maxAcceleration * (journeyLength / (this.journeyLength - distCovered));

        // Distance is elapsed time multiplied by speed plus acceleration. After 0.5 s at speed 150
        // with that acceleration, this is 90.1 units, or 0.901 of a 100-unit journey. Vector3.Lerp
        // clamps the fraction at 1.
        float distCovered2 = (Time.time - startTime) * (this.speed + this.acceleration);

        float fracJourney2 = distCovered2 / this.journeyLength;

        transform.position = Vector3.Lerp(this.initialPos, finalPosition, fracJourney2);



    }

    /// <summary>
    /// Update calls this on every frame with no active move. The flag guards make it lower layers
    /// once per attack or spawn move and snap only when a non-attack journey was pending.
    /// </summary>
    private void StopMoving()
    {
        if (isAttackMovement || isSpawnMove)
        {
            isSpawnMove = false;
            SetInterfaceLayersToNotImportant();
        }
        if (finalDrag)
        {
            if (!isAttackMovement)
            {
                transform.position = finalPosition;
            }
        }
        finalDrag = false;
        isAttackMovement = false;
        isSpawnMove = false;
    }

    /// <summary>
    /// Movement runs first, then both scale lerps. Only the one matching isBigger changes anything.
    /// </summary>
    private void Update()
    {
        if (isMovingToPosition() || isMovingToAttack())
        {
            LerpTowardsPosition();
        }
        else
        {
            StopMoving();
        }

        LerpToBiggerToken();
        LerpToOriginalToken();
    }


    public void AnimateAttack(Vector3 targetPos, int amount)
    {
        StartCoroutine(AnimateAttackRoutine(targetPos, amount));
    }

    /// <summary>
    /// Timeline: grow, wait 0.15 s, fly to the target at overHeight, wait 0.2 s, shake the camera,
    /// wait 0.2 s, return, wait 0.4 s, then shrink and allow layer lowering again.
    /// </summary>
    IEnumerator AnimateAttackRoutine(Vector3 targetPosition, int amount)
    {
        isAttackingRoutine = true;
        // The starting point is saved before any movement so the return trip goes back to it.
        Vector3 originalPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        isBigger = true;
        yield return new WaitForSeconds(0.15f);
        // Fly

        MoveTo(new Vector3(targetPosition.x, targetPosition.y, overHeight), true);
        yield return new WaitForSeconds(0.2f);

        FindObjectOfType<CameraShake>().Shake(1);

        yield return new WaitForSeconds(0.2f);


        // attackMovement is false but isSpawnMovement keeps its default of true, so the return
        // moves at 150 and the layers stay raised.
        MoveTo(new Vector3(originalPos.x, originalPos.y, normalHeight), false);

        yield return new WaitForSeconds(0.4f);
        isBigger = false;

        isAttackingRoutine = false;
    }

    public CardData getData()
    {
        return data;
    }

    public bool IsAlive()
    {
        // Matches the death threshold in UpdateInterfaceData: zero defense counts as dead.
        return data.defense > 0;
    }

    /// <summary>
    /// On an enemy token this only hides the outline; on the player's own token it raises the
    /// unselected event. Either way the token shrinks back.
    /// </summary>
    public void HideCard()
    {
        if (owner.Equals(FindObjectOfType<GameManager>().remotePlayer))
        {
            outlineObject.SetActive(false);
        }
        else
        {
            GameEventManager.TokenUnselectedEvent(this);
        }
        isBigger = false;
    }

    public void SetSelected()
    {
        // Enemy tokens show the outline tinted with the enemy gradient; the player's own tokens
        // raise the selected event instead. Either way the token grows.
        if (owner.Equals(FindObjectOfType<GameManager>().remotePlayer))
        {
            outlineObject.SetActive(true);
            ParticleSystem targetOutlineParticles = outlineObject.GetComponent<ParticleSystem>();
            ParticleSystem.ColorOverLifetimeModule colorModule = targetOutlineParticles.colorOverLifetime;
            colorModule.color = new ParticleSystem.MinMaxGradient(enemyTokenOutlineGradient);
        }
        else
        {
            GameEventManager.TokenSelectedEvent(this);
        }
        isBigger = true;

    }

    /// <summary>
    /// The lerp rate is deltaTime × speed / 10, which is 0.25 per frame at speed 150 and 60 fps. It
    /// stops once AlmostEquals with 0.02 reports the target reached.
    /// </summary>
    private void LerpToBiggerToken()
    {
        if (isBigger)
        {
            if (!transform.localScale.AlmostEquals(finalScale, 0.02f))
            {
                transform.localScale = Vector3.Lerp(transform.localScale, finalScale, Time.deltaTime * speed / 10);
                outlineObject.transform.localScale = Vector3.Lerp(outlineObject.transform.localScale, finalScaleOutline, Time.deltaTime * speed / 10);
            }
        }
    }

    private void LerpToOriginalToken()
    {
        if (!isBigger)
        {
            if (!transform.localScale.AlmostEquals(initialScale, 0.02f))
            {
                transform.localScale = Vector3.Lerp(transform.localScale, initialScale, Time.deltaTime * speed / 10);
                outlineObject.transform.localScale = Vector3.Lerp(outlineObject.transform.localScale, initialScaleOutline, Time.deltaTime * speed / 10);
            }
        }
    }

    /// <summary>
    /// An important token turns on only the regular outline and turns both outlines off when
    /// disabled. Otherwise, enabling hides the important outline and tints the particle outline for
    /// enemy or own tokens.
    /// </summary>
    public void SetOutline(bool active = true)
    {
        if (isImportant)
        {
            if (!active)
            {
                importantOutlineObject.SetActive(active);
                outlineObject.SetActive(active);
            }
            else
            {
                outlineObject.SetActive(active);
            }
        }
        else
        {
            if (active)
            {
                importantOutlineObject.SetActive(!active);
                outlineObject.SetActive(active);
                ParticleSystem targetOutlineParticles = outlineObject.GetComponent<ParticleSystem>();
                ParticleSystem.ColorOverLifetimeModule colorModule = targetOutlineParticles.colorOverLifetime;
                if (owner.Equals(FindObjectOfType<GameManager>().remotePlayer))
                {
                    colorModule.color = new ParticleSystem.MinMaxGradient(enemyTokenOutlineGradient);
                }
                else
                {
                    colorModule.color = new ParticleSystem.MinMaxGradient(userTokenAvailableGradient);
                }
            }
            else
            {
                importantOutlineObject.SetActive(active);
            }
            outlineObject.SetActive(active);
        }
    }

    /// <summary>
    /// An important token shows targeting through the important outline. Otherwise the particle
    /// outline is tinted with the targetable gradient for the owner's side.
    /// </summary>
    public void SetTargetableOutline(bool active = true)
    {
        if (isImportant)
        {
            importantOutlineObject.SetActive(active);
            if (!active)
            {
                outlineObject.SetActive(active);
            }
        }
        else
        {
            if (active)
            {
                outlineObject.SetActive(active);
                ParticleSystem targetOutlineParticles = outlineObject.GetComponent<ParticleSystem>();
                ParticleSystem.ColorOverLifetimeModule colorModule = targetOutlineParticles.colorOverLifetime;
                if (owner.Equals(FindObjectOfType<GameManager>().remotePlayer))
                {
                    colorModule.color = new ParticleSystem.MinMaxGradient(enemyTokenTargetableGradient);
                }
                else
                {
                    colorModule.color = new ParticleSystem.MinMaxGradient(userTokenTargetableGradient);
                }
            }
            else
            {
                importantOutlineObject.SetActive(active);
            }
            outlineObject.SetActive(active);
        }
    }

    public void SetCell(Cell c)
    {
        cellContained = c;
    }

    public void Die()
    {
        // isDying makes the death sequence run at most once, even if defense keeps dropping.
        if (isDying)
        {
            return;
        }
        isDying = true;
        StartCoroutine(DeathAnimRoutine());
    }

    /// <summary>
    /// The token leaves its cell before the animation starts, so SetCell must have been called
    /// earlier. About 0.8 s later the death event fires and the GameObject is destroyed.
    /// </summary>
    private IEnumerator DeathAnimRoutine()
    {
        cellContained.RemoveToken(this);

        yield return new WaitForSeconds(0.4f);

        zzzObject.SetActive(false);
        anim.enabled = true;
        anim.SetTrigger("death");

        yield return new WaitForSeconds(0.4f);
        GameEventManager.PlayerDeathEvent(this);
        Destroy(this.gameObject);
    }

    public bool CanAttack()
    {
        // A token with zero attack never counts as able to attack, even when canAttack is set.
        return data.attack > 0 && canAttack && !isBlocked;
    }

    /// <summary>
    /// Enabling resets attackedThisTurn. Disabling a double-strike token that has not been marked
    /// as attacked keeps it enabled. Enabling a frozen token uses up the freeze: the token is
    /// unfrozen but stays unable to attack. The frozen effect shows the state from before this
    /// call.
    /// </summary>
    public void SetCanAttack(bool enable = true)
    {
        if (enable)
        {
            attackedThisTurn = false;
        }
        if (!attackedThisTurn && !enable && hasDoubleStrike)
        {
            enable = true;
        }
        frozenEffect.SetActive(isFrozen);
        if (isFrozen && enable)
        {
            isFrozen = false;
            enable = false;
        }
        canAttack = enable;
    }

    public void SetAttackedThisTurn(bool attacked = true)
    {
        attackedThisTurn = attacked;
    }

    public bool IsAttackedThisTurn()
    {
        return attackedThisTurn;
    }

    /// <summary>
    /// Any negative value, including the default -1, stores 0.
    /// </summary>
    public void SetTablePosition(int tablePosition = -1)
    {
        if (tablePosition > -1)
        {
            this.tablePosition = tablePosition;
        }
        else
        {
            this.tablePosition = 0;
        }
    }

    public int GetTablePosition()
    {
        return tablePosition;
    }

    /// <summary>
    /// No redraw and no death check happen here; those wait for UpdateInterfaceData.
    /// </summary>
    public void TakeDamage(int dmg)
    {
        data.defense -= dmg;
        GameEventManager.DamageToPlayerEvent(this, dmg);
    }

    /// <summary>
    /// Healing stops at maxDefense. With a cap of 5 and defense 4, healing 3 gives 5.
    /// </summary>
    public void HealDamage(int healAmount)
    {
        data.defense += healAmount;
        if (data.defense > maxDefense)
        {
            data.defense = maxDefense;
        }
    }
}
