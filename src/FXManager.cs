/*
 * Turns game events into on-screen effects. OnEnable subscribes handlers to GameEventManager's
 * static events, and each handler, or a public Play method called from elsewhere, starts a
 * coroutine. Most coroutines wait briefly, move a scene effect object to a world position, enable
 * it, often dim the lights around that spot and shake the camera, then after a fixed time undo all
 * of this and raise GameEventManager.MagicAnimFinishedEvent. Each effect object is shared by every
 * call that uses it, so overlapping calls move the same object and the first to finish hides it.
 * The attack effect is held in attackPlayerRoutine so that a new attack restarts it, and death
 * effects rotate through four objects using a running counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.UI;

public class FXManager : MonoBehaviour
{
    /// <summary>
    /// Scene objects that are reused on every play: coroutines reposition, enable and later disable
    /// the same instance rather than spawning new ones (the overtime effects clone the attack and
    /// defense boost objects instead).
    /// </summary>
    public GameObject boostMagicFX;
    public GameObject hasteMagicFX;
    public GameObject shockMagicFX;
    public GameObject healMagicFX;
    public GameObject areaHealMagicFX;
    public GameObject keeperBoostFX;
    public GameObject keeperShockMagicFX;
    public GameObject keeperHealMagicFX;
    public GameObject defenseBoostMagicFX;
    public GameObject attackBoostMagicFX;
    public GameObject playerSpawnFX;
    public GameObject playerSpawnRedFX;
    public GameObject attackPlayerFX;
    public GameObject shieldMagicFX;
    public GameObject resetKeeperRedMagicFX;
    public GameObject resetKeeperBlueMagicFX;
    public GameObject deathPlayerFX;
    public GameObject deathPlayer2FX;
    public GameObject deathPlayer3FX;
    public GameObject deathPlayer4FX;
    public GameObject freezeFX;
    public GameObject projectileFX;
    /// <summary>
    /// The one pending attack effect coroutine. Every attack handler stops the previous one before
    /// starting its own, so at most one of them runs at a time.
    /// </summary>
    private Coroutine attackPlayerRoutine;
    /// <summary>
    /// Count of death effect coroutines running now; it selects which of the four death objects the
    /// next death uses. Each coroutine adds one as soon as it starts and removes one after its 1
    /// second.
    /// </summary>
    public int isdeathCoroutineRunning = 0;


    /// <summary>
    /// Delay in seconds (0.2) that most magic coroutines wait before showing anything.
    /// </summary>
    private float waitTime = .2f;

    /// <summary>
    /// Handlers are attached while the component is enabled and detached in OnDisable with the same
    /// set of events, so a disabled or destroyed manager gets no callbacks; any event added here
    /// must also be removed there.
    /// </summary>
    private void OnEnable()
    {
        GameEventManager.PlayedCard += OnPlayedCard;
        GameEventManager.TokenSpawned += OnTokenSpawned;
        GameEventManager.DamageToPlayer += OnDamagePlayer;
        GameEventManager.DamageToKeeper += OnDamageKeeper;
        GameEventManager.AttackPlayer += OnAttackPlayer;
        GameEventManager.AttackKeeper += OnAttackKeeper;
        GameEventManager.PlayerDeath += OnPlayerDeath;
        GameEventManager.KeeperReset += OnKeeperReset;
        GameEventManager.CardSkillTriggered += OnCardSkillTriggered;
        GameEventManager.SkillPlayed += OnSkillPlayed;
    }

    private void OnDisable()
    {
        GameEventManager.PlayedCard -= OnPlayedCard;
        GameEventManager.TokenSpawned -= OnTokenSpawned;
        GameEventManager.DamageToPlayer -= OnDamagePlayer;
        GameEventManager.DamageToKeeper -= OnDamageKeeper;
        GameEventManager.AttackPlayer -= OnAttackPlayer;
        GameEventManager.AttackKeeper -= OnAttackKeeper;
        GameEventManager.PlayerDeath -= OnPlayerDeath;
        GameEventManager.KeeperReset -= OnKeeperReset;
        GameEventManager.CardSkillTriggered -= OnCardSkillTriggered;
        GameEventManager.SkillPlayed -= OnSkillPlayed;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Chooses the effect from the runtime type of the skill's effect. Because "is" also matches
    /// subclasses, the first matching branch wins, so the order of the checks matters if effect
    /// types inherit from one another.
    /// </summary>
    private void OnCardSkillTriggered(StateEffectBase type, Vector3 token) {

        if (type is AttackBoostEffect) {
            PlayAttackBoostMagicFX(token);
        }else if (type is DamageEffect) {
                // Damage and double strike both use the shared attack effect: the pending one is
                // stopped and restarted at the new position.
                if (attackPlayerRoutine != null) {
                    StopCoroutine(attackPlayerRoutine);
                }
                attackPlayerRoutine =
                    StartCoroutine(PlayAttackPlayerFXCoroutine(token));
        }else if (type is DefenseBoostEffect) {
            PlayDefenseBoostMagicFX(token);
        }else if (type is DoubleStrikeEffect) {
            if (attackPlayerRoutine != null) {
                StopCoroutine(attackPlayerRoutine);
            }
            attackPlayerRoutine =
                StartCoroutine(PlayAttackPlayerFXCoroutine(token));
        }else if (type is HasteEffect) {
            PlayHasteMagicFX(token);
        }else if (type is HealEffect) {
            PlayHealMagicFX(token);
        }else if (type is SilenceEffect) {
        }else if (type is TauntEffect) {
            PlayShieldMagicFX(token);
        
        }else if (type is FreezeEffect) {
            PlayFreezeMagicFX(token);
        }else if (type is AttackOvertimeEffect) {
                    PlayAttackOvertimeMagicFX(token);
      
        }else if (type is DefenseOvertimeEffect) {
                    PlayDefenseOvertimeMagicFX(token);
                    }
    }

    /// <summary>
    /// Only magic cards that add taunt show anything (the shield effect at the target token); all
    /// other played cards start no effect here.
    /// </summary>
    private void OnPlayedCard(Card c, Cell cell, PlayerToken target = null, bool isRemote = false)
    {
        if (c is CardMagic && c.GetComponent<CardMagic>().IsAddsTaunt())
        {
            PlayShieldMagicFX(target.transform.position);
            return;
        }
    }

    /// <summary>
    /// The keeper's owner is compared with the first RemotePlayer and UserPlayer in the scene; red
    /// plays for the remote side and blue for the user. An owner matching neither shows no effect.
    /// </summary>
    private void OnKeeperReset(Keeper keeper) {
        if (keeper.owner == FindObjectOfType<RemotePlayer>()) {
            StartCoroutine(ResetKeeperRedCoroutine(keeper.transform.position));
        }else if (keeper.owner == FindObjectOfType<UserPlayer>()) {
            StartCoroutine(ResetKeeperBlueCoroutine(keeper.transform.position));
        }
    }


    /// <summary>
    /// Picks a death object by how many death effects are running now. StartCoroutine runs the
    /// coroutine up to its first yield at once, so the counter rises before this returns. Example:
    /// three deaths in one frame see 0, 1 and 2 and use objects 1, 2 and 3; a fourth uses object 4;
    /// a fifth, with the counter at 4, matches no branch and shows nothing until one finishes.
    /// </summary>
    private void OnPlayerDeath(PlayerToken target)
    {
        if (isdeathCoroutineRunning == 0)
        {
            StartCoroutine(PlayPlayerDeathFXCoroutine(target.transform.position));
        }
        else if (isdeathCoroutineRunning == 1)
        {
            StartCoroutine(PlayPlayerDeath2FXCoroutine(target.transform.position));
        }
        else if (isdeathCoroutineRunning == 2)
        {
            StartCoroutine(PlayPlayerDeath3FXCoroutine(target.transform.position));
        }
        else if (isdeathCoroutineRunning == 3)
        {
            StartCoroutine(PlayPlayerDeath4FXCoroutine(target.transform.position));
        }
    }

    private void OnAttackKeeper(PlayerToken attacker, Keeper keeper)
    {
        if (attackPlayerRoutine != null)
        {
            // Stopping a routine part way leaves attackPlayerFX and the lights as they were; the
            // replacement sets the object off and, at its own end, reopens the lights.
            StopCoroutine(attackPlayerRoutine);
        }
        attackPlayerRoutine =
            StartCoroutine(PlayAttackPlayerFXCoroutine(keeper.transform.position));
    }

    private void OnAttackPlayer(PlayerToken attacker, PlayerToken defender)
    {
        // The previous attack effect is stopped before the null check, so an attack with no
        // defender cancels the pending effect and starts none.
        if (attackPlayerRoutine != null)
        {
            StopCoroutine(attackPlayerRoutine);
        }
        if (defender == null) { return; }
        attackPlayerRoutine =
            StartCoroutine(PlayAttackPlayerFXCoroutine(defender.transform.position));
    }

    private void OnTokenSpawned(PlayerToken token, Vector3 spawnPos)
    {
        PlayPlayerSpawnFX(spawnPos);
    }

    /// <summary>
    /// Damage is shown as a negative number: an amount of 3 reaches HitFX.Init as -3 and is written
    /// as the text "-3".
    /// </summary>
    private void OnDamagePlayer(PlayerToken target, int amount)
    {
        if (target != null)
	    {
            PlayHitFX(target.transform.position, amount * -1);
        }
    }


    /// <summary>
    /// Unlike OnDamagePlayer, this does not check the keeper for null before reading its position.
    /// </summary>
    private void OnDamageKeeper(Keeper target, int amount)
    {
        PlayHitFX(target.transform.position, amount * -1);
    }

    
    /// <summary>
    /// The Play methods start a coroutine and return at once; the effect shows later and the caller
    /// is not told when, apart from the MagicAnimFinishedEvent most coroutines raise.
    /// </summary>
    public void PlayHitFX(Vector3 pos, int amount)
    {
        StartCoroutine(HitFXCoroutine(pos, amount));
    }
    /// <summary>
    /// isRemote names the caster's side; AreaMagicFXCoroutine strikes the tokens of the other side.
    /// </summary>
    public void PlayAreaMagicFX(bool isRemote)
    {
        StartCoroutine(AreaMagicFXCoroutine(isRemote));
    }

    public void PlayBoostMagicFX(Vector3 pos)
    {
        StartCoroutine(BoostMagicFXCoroutine(pos));
    }

    public void PlayShockMagicFX(Vector3 pos)
    {
        StartCoroutine(ShockMagicFXCoroutine(pos));
    }

    public void PlayHealMagicFX(Vector3 pos)
    {
        StartCoroutine(PlayHealMagicFXCoroutine(pos));
    }
    public void PlayFreezeMagicFX(Vector3 pos)
    {
        StartCoroutine(PlayFreezeMagicFXCoroutine(pos));
    }
    public void PlayHasteMagicFX(Vector3 pos)
    {
        StartCoroutine(PlayHasteMagicFXCoroutine(pos));
    }

    public void PlayAreaHealMagicFX(bool isRemote)
    {
        StartCoroutine(PlayAreaHealMagicFXCoroutine(isRemote));
    }

    /// <summary>
    /// isRemote true places the effect on the remote keeper, false on the user keeper.
    /// </summary>
    public void PlayKeeperBoostMagicFX(bool isRemote)
    {
        StartCoroutine(PlayKeeperBoostMagicFXCoroutine(isRemote));
    }

    /// <summary>
    /// isRemote true strikes the user keeper and false the remote keeper, that is, the keeper
    /// opposite the caster.
    /// </summary>
    public void PlayShockKeeperaMagicFX(bool isRemote)
    {
        StartCoroutine(PlayShockKeeperaMagicFXCoroutine(isRemote));
        
    }

    public void PlayHealKeeperMagicFX(bool isRemote)
    {
        StartCoroutine(PlayHealKeeperMagicFXCoroutine(isRemote));
    }

    public void PlayDefenseBoostMagicFX(Vector3 pos)
    {
        StartCoroutine(PlayDefenseBoostMagicFXCoroutine(pos));
    }


    public void PlayDefenseOvertimeMagicFX(Vector3 pos) {
        StartCoroutine(PlayDefenseOvertimeMagicFXCoroutine(pos));
    }

    public void PlayAttackOvertimeMagicFX(Vector3 pos) {
        StartCoroutine(PlayAttackOvertimeMagicFXCoroutine(pos));
    }


    public void PlayAttackBoostMagicFX(Vector3 pos)
    {
        StartCoroutine(PlayAttackBoostMagicFXCoroutine(pos));
    }

    public void PlayPlayerSpawnFX(Vector3 pos)
    {
        StartCoroutine(PlayerSpawnFXCoroutine(pos));
    }

    public void PlayShieldMagicFX(Vector3 pos)
    {
        StartCoroutine(PlayShieldFXCoroutine(pos));
    }

    /// <summary>
    /// Red reset for the remote player's keeper: shows the effect for 2 seconds, then raises
    /// MagicAnimFinishedEvent.
    /// </summary>
    IEnumerator ResetKeeperRedCoroutine(Vector3 pos)
    {
        resetKeeperRedMagicFX.transform.position = pos;
        resetKeeperRedMagicFX.SetActive(true);
        yield return new WaitForSeconds(2f);
        resetKeeperRedMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
    }

    /// <summary>
    /// Blue reset for the user's keeper: shows the effect for 2 seconds. No MagicAnimFinishedEvent
    /// is raised here, unlike the red reset.
    /// </summary>
    IEnumerator ResetKeeperBlueCoroutine(Vector3 pos) {
        resetKeeperBlueMagicFX.transform.position = pos;
        resetKeeperBlueMagicFX.SetActive(true);
        yield return new WaitForSeconds(2f);
        resetKeeperBlueMagicFX.SetActive(false);
    }

    /// <summary>
    /// Each hit loads and instantiates its own copy of the prefab at Resources path FX/HitFXParent,
    /// so overlapping hits each get a separate number. The 0.6 second wait matches the delay of the
    /// attack effect.
    /// </summary>
    IEnumerator HitFXCoroutine(Vector3 pos, int amount)
    {
        yield return new WaitForSeconds(0.6f);

        GameObject fxPrefab = (GameObject)Resources.Load("FX/HitFXParent");
        GameObject fx = Instantiate(fxPrefab);
        // The copy is parented under the object named FXCanvas; HitFX.Init then sets the text and
        // moves it to the hit position.
        fx.transform.SetParent(GameObject.Find("FXCanvas").transform);

        fx.GetComponent<HitFX>().Init(pos, amount);
    }

    /// <summary>
    /// Strikes each living token on the side opposite the caster one after another, 0.2 seconds
    /// each, with the single shared shock object. Example: three living tokens take 0.2 + 3 × 0.2 =
    /// 0.8 seconds before MagicAnimFinishedEvent; with no tokens it is raised after 0.2 seconds.
    /// </summary>
    IEnumerator AreaMagicFXCoroutine(bool isRemote)
    {
        yield return new WaitForSeconds(waitTime);

        PlayerToken[] tokens = null;

        if (!isRemote)
        {
            tokens = FindObjectOfType<BoardManager>().GetRivalTokens();
        }
        else
        {
            tokens = FindObjectOfType<BoardManager>().GetUserTokens();
        }

        if (tokens != null && tokens.Length > 0)
        {
            foreach (PlayerToken t in tokens)
            {
                // Null entries and dead tokens are skipped and add no time.
                if (t != null) 
                { 
                    if (t.IsAlive()) { 
                        shockMagicFX.transform.position = t.transform.position;
                        shockMagicFX.SetActive(true);
                        LightManager.instance.closeLights(t.transform.position);
                        yield return new WaitForSeconds(.2f);
                        LightManager.instance.openLights();

                        shockMagicFX.SetActive(false);
                    }
                }
            }
        }
        // Raised whether or not any token was struck, so anything waiting on it is released in
        // every case.
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    IEnumerator BoostMagicFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);
        boostMagicFX.transform.position = pos;

        boostMagicFX.SetActive(true);
        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();

        boostMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    /// <summary>
    /// Lights dim first and the shock appears 0.3 seconds later, for 0.5 seconds; about 1 second in
    /// all including the start delay.
    /// </summary>
    IEnumerator ShockMagicFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);

        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(.3f);
        shockMagicFX.transform.position = pos;

        shockMagicFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);
        yield return new WaitForSeconds(.5f);
        LightManager.instance.openLights();

        shockMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    IEnumerator PlayHealMagicFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);
        // Heal, freeze and haste place their effect 2 units below the given position, and the
        // lights dim around that lowered point.
        pos = new Vector3(pos.x, pos.y - 2, pos.z);
        healMagicFX.transform.position = pos;

        healMagicFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);

        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        healMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    IEnumerator PlayFreezeMagicFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);
        pos = new Vector3(pos.x, pos.y - 2, pos.z);
        freezeFX.transform.position = pos;

        freezeFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);

        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        freezeFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    /// <summary>
    /// Spawns a new projectile from projectileFX flying between the two points in the given color;
    /// nothing is spawned when no prefab is set or both points are equal (Vector3 equality treats
    /// nearly identical points as equal).
    /// </summary>
    void OnSkillPlayed(Vector3 posFrom, Vector3 posTo, Color c) {

        if (projectileFX != null) {
            if (posFrom != posTo){

                try{
                    GameObject go = Instantiate(projectileFX);
                    go.SetActive(true);
                    go.GetComponent<ThrowSkillParticle>().Init(posFrom, posTo, c);
                }catch(Exception e){
                        Debug.Log("Something wrong when spawning throw skill particles: "+e);
                    }
            }
        }

    }

    IEnumerator PlayHasteMagicFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);
        pos = new Vector3(pos.x, pos.y - 2, pos.z);
        hasteMagicFX.transform.position = pos;

        hasteMagicFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);

        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        hasteMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    /// <summary>
    /// The effect is placed 15 units from the chosen keeper: below the remote keeper, above the
    /// user keeper. It uses a stronger shake (3) and does not change the lights.
    /// </summary>
    IEnumerator PlayAreaHealMagicFXCoroutine(bool isRemote)
    {
        yield return new WaitForSeconds(waitTime);

        Vector3 pos;

        if (isRemote) {
            pos = FindObjectOfType<GameManager>().remoteKeeper.transform.position;
            pos = new Vector3(pos.x, pos.y-15, pos.z);
        } else {
            pos = FindObjectOfType<GameManager>().userKeeper.transform.position;
            pos = new Vector3(pos.x, pos.y + 15, pos.z);
        }
        areaHealMagicFX.transform.position = pos;

        areaHealMagicFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(3);
        yield return new WaitForSeconds(2f);
        areaHealMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();

        yield return null;
    }

    IEnumerator PlayKeeperBoostMagicFXCoroutine(bool isRemote)
    {
        yield return new WaitForSeconds(waitTime);

        Vector3 pos;
        if (isRemote)
        {
            pos = FindObjectOfType<GameManager>().remoteKeeper.transform.position;
        } else
        {
            pos = FindObjectOfType<GameManager>().userKeeper.transform.position;
        }
        keeperBoostFX.transform.position = pos;

        keeperBoostFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);
        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        keeperBoostFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();

        yield return null;
    }

    IEnumerator PlayShockKeeperaMagicFXCoroutine(bool isRemote)
    {
        yield return new WaitForSeconds(waitTime);

        // Target is the keeper opposite isRemote, as set out at PlayShockKeeperaMagicFX. The
        // object is moved before the 0.3 second pause but enabled only after it.
        Vector3 position;
        if (isRemote)
        {
            position = FindObjectOfType<GameManager>().userKeeper.transform.position;
        } else
        {
            position = FindObjectOfType<GameManager>().remoteKeeper.transform.position;
        }

        keeperShockMagicFX.transform.position = position;
        yield return new WaitForSeconds(.3f);
        keeperShockMagicFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);
        LightManager.instance.closeLights(position);

        yield return new WaitForSeconds(.5f);
        LightManager.instance.openLights();
        keeperShockMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();

        yield return null;
    }

    IEnumerator PlayHealKeeperMagicFXCoroutine(bool isRemote)
    {
        yield return new WaitForSeconds(waitTime);
        Vector3 position;
        if (isRemote)
        {
            position = FindObjectOfType<GameManager>().remoteKeeper.transform.position;
        }
        else
        {
            position = FindObjectOfType<GameManager>().userKeeper.transform.position;
        }

        keeperHealMagicFX.transform.position = position;

        keeperHealMagicFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);

        LightManager.instance.closeLights(position);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        keeperHealMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    IEnumerator PlayDefenseBoostMagicFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);
        defenseBoostMagicFX.transform.position = pos;

        defenseBoostMagicFX.SetActive(true);
        LightManager.instance.closeLights(pos);
        FindObjectOfType<CameraShake>().Shake(1);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        defenseBoostMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    /// <summary>
    /// Clones the defense boost object under the same parent, so several overtime effects, and a
    /// normal defense boost, can show at once without moving each other. The clone is destroyed
    /// after 1.5 seconds.
    /// </summary>
    IEnumerator PlayDefenseOvertimeMagicFXCoroutine(Vector3 pos) {
        yield return new WaitForSeconds(waitTime);

        GameObject go = Instantiate(defenseBoostMagicFX, defenseBoostMagicFX.transform.parent);
        go.transform.position = pos;
        go.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        Destroy(go);

        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    /// <summary>
    /// Same as the defense overtime effect, but cloning the attack boost object.
    /// </summary>
    IEnumerator PlayAttackOvertimeMagicFXCoroutine(Vector3 pos) {
        yield return new WaitForSeconds(waitTime);

        GameObject go = Instantiate(attackBoostMagicFX, attackBoostMagicFX.transform.parent);
        go.transform.position = pos;
        go.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        Destroy(go);

        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    IEnumerator PlayAttackBoostMagicFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);
        attackBoostMagicFX.transform.position = pos;

        attackBoostMagicFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);
        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        attackBoostMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    /// <summary>
    /// Turning the object off before moving it and on again makes a reused object start showing
    /// afresh at the new spot. The 17 unit z offset is shared by all four death effects.
    /// </summary>
    IEnumerator PlayPlayerDeathFXCoroutine(Vector3 pos)
    {
        isdeathCoroutineRunning += 1;
        deathPlayerFX.SetActive(false);
        deathPlayerFX.transform.position = new Vector3(pos.x, pos.y, pos.z - 17);
        deathPlayerFX.SetActive(true);
        yield return new WaitForSeconds(1f);
        deathPlayerFX.SetActive(false);
        isdeathCoroutineRunning -= 1;
        yield return null;
    }

    IEnumerator PlayPlayerDeath2FXCoroutine(Vector3 pos)
    {
        isdeathCoroutineRunning += 1;
        deathPlayer2FX.SetActive(false);
        deathPlayer2FX.transform.position = new Vector3(pos.x, pos.y, pos.z - 17);
        deathPlayer2FX.SetActive(true);
        yield return new WaitForSeconds(1f);
        deathPlayer2FX.SetActive(false);
        isdeathCoroutineRunning -= 1;
        yield return null;
    }

    IEnumerator PlayPlayerDeath3FXCoroutine(Vector3 pos)
    {
        isdeathCoroutineRunning += 1;
        deathPlayer3FX.SetActive(false);
        deathPlayer3FX.transform.position = new Vector3(pos.x, pos.y, pos.z - 17);
        deathPlayer3FX.SetActive(true);
        yield return new WaitForSeconds(1f);
        deathPlayer3FX.SetActive(false);
        isdeathCoroutineRunning -= 1;
        yield return null;
    }

    IEnumerator PlayPlayerDeath4FXCoroutine(Vector3 pos)
    {
        isdeathCoroutineRunning += 1;
        deathPlayer4FX.SetActive(false);
        deathPlayer4FX.transform.position = new Vector3(pos.x, pos.y, pos.z - 17);
        deathPlayer4FX.SetActive(true);
        yield return new WaitForSeconds(1f);
        deathPlayer4FX.SetActive(false);
        isdeathCoroutineRunning -= 1;
        yield return null;
    }

    /// <summary>
    /// The shield appears 1.5 units below the given position, while the lights dim around the
    /// position itself.
    /// </summary>
    IEnumerator PlayShieldFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(waitTime);
        shieldMagicFX.SetActive(false);
        shieldMagicFX.transform.position = new Vector3(pos.x, pos.y - 1.5f, pos.z);

        shieldMagicFX.SetActive(true);
        LightManager.instance.closeLights(pos);
        yield return new WaitForSeconds(1.5f);
        LightManager.instance.openLights();
        shieldMagicFX.SetActive(false);
        GameEventManager.MagicAnimFinishedEvent();
        yield return null;
    }

    /// <summary>
    /// Waits 0.6 seconds, shows the attack effect with lights dimmed for 0.5 seconds, then keeps
    /// the effect 0.5 seconds more: about 1.6 seconds in all. Unlike the magic effects it raises no
    /// MagicAnimFinishedEvent.
    /// </summary>
    IEnumerator PlayAttackPlayerFXCoroutine(Vector3 pos)
    {
        yield return new WaitForSeconds(.6f);
        attackPlayerFX.SetActive(false);
        LightManager.instance.closeLights(pos);
        attackPlayerFX.transform.position = pos;
        attackPlayerFX.SetActive(true);
        FindObjectOfType<CameraShake>().Shake(1);
        yield return new WaitForSeconds(.5f);
        LightManager.instance.openLights();
        yield return new WaitForSeconds(.5f);
        attackPlayerFX.SetActive(false);

        yield return null;
    }

    IEnumerator PlayerSpawnFXCoroutine(Vector3 pos)
    {
        GameObject newspawnobject;
        // The side is chosen from the spawn height alone: y above 0 uses the red object, y of 0 or
        // below the other one. Example: a spawn at y = 3 is red, at y = 0 it is not.
        if (pos.y > 0)
        {
            newspawnobject = playerSpawnRedFX;
        } else
        {
            newspawnobject = playerSpawnFX;
        }

        // The object is turned off and placed at once, but shown only after 0.5 seconds, together
        // with the shake, and kept for 1 second. There is no waitTime delay and no
        // MagicAnimFinishedEvent.
        newspawnobject.SetActive(false);
        newspawnobject.transform.position = pos;
        yield return new WaitForSeconds(.5f);
        FindObjectOfType<CameraShake>().Shake(1);
        newspawnobject.SetActive(true);
        yield return new WaitForSeconds(1f);
        newspawnobject.SetActive(false);

        yield return null;
    }

}
