using UnityEngine;
using TMPro;
using AssemblyCSharp;

/// <summary>
/// A magic (skill) card. What it can target and what it does come from data.skill. The user plays
/// it by dropping it on a target: a token (HandManager keeps it in secondTokenSelected), a keeper,
/// or anywhere on the board for a whole-side skill. Rival and replay magics are applied directly
/// through Play.
/// </summary>
public class CardMagic : Card
{
    public TextMeshProUGUI description;

    protected override void SetCardVisuals()
    {
        if (data == null)
            return;

        if (manaCost != null)
            manaCost.text = data.mana.ToString();
        if (nameText != null)
            nameText.text = data.name;
        if (description != null)
            description.text = data.description;

        if (face != null)
            face.sprite = CardImageHelper.GetMagicImage(data.id);
        if (rarityBorder != null)
            rarityBorder.sprite = CardImageHelper.GetRarityBorderImages((int)data.rarity);
    }

    /// <summary>
    /// A magic is played only if something on the board can take it.
    /// </summary>
    public override bool CanBePlayed(Player p)
    {
        return base.CanBePlayed(p) && HasValidTarget();
    }

    /// <summary>
    /// Any token or keeper the skill can take, seen from the owner's side.
    /// </summary>
    private bool HasValidTarget()
    {
        if (bm == null || data == null || data.skill == null)
            return false;

        bool isBot = owner is RemotePlayer;
        foreach (PlayerToken t in bm.GetUserTokens())
        {
            if (t != null && (isBot ? CanTargetBot(t) : CanTarget(t)))
                return true;
        }
        foreach (PlayerToken t in bm.GetRivalTokens())
        {
            if (t != null && (isBot ? CanTargetBot(t) : CanTarget(t)))
                return true;
        }
        return CanTargetKeeper(gm.userKeeper) || CanTargetKeeper(gm.remoteKeeper);
    }

    /// <summary>
    /// Seen from the user's side: own tokens are friendly.
    /// </summary>
    public bool CanTarget(PlayerToken t)
    {
        return data != null && data.skill != null && data.skill.CanTarget(t);
    }

    /// <summary>
    /// Seen from the bot's side: its own tokens are friendly.
    /// </summary>
    public bool CanTargetBot(PlayerToken t)
    {
        return data != null && data.skill != null && data.skill.CanTargetBot(t);
    }

    /// <summary>
    /// Skill.CanTarget(Keeper) ignores sides, so the keeper must also be on the right side of the
    /// owner: the owner's own keeper for FriendlyKeeper, the other one for EnemyKeeper. A blocked
    /// keeper is refused, as a blocked token is.
    /// </summary>
    public bool CanTargetKeeper(Keeper k)
    {
        if (k == null || data == null || data.skill == null || k.IsBlocked())
            return false;
        if (!data.skill.CanTarget(k))
            return false;

        bool isOwnKeeper = (k.owner is UserPlayer) == (owner is UserPlayer);
        if (data.skill.target == TargetType.FriendlyKeeper)
            return isOwnKeeper;
        return !isOwnKeeper;
    }

    public int RateTarget(PlayerToken t)
    {
        if (data == null || data.skill == null)
            return 0;
        return data.skill.RateTarget(t);
    }

    public bool IsAddsTaunt()
    {
        if (data == null || data.skill == null)
            return false;
        return HasEffect<TauntEffect>();
    }

    private bool IsKeeperSkill()
    {
        return data.skill.target == TargetType.EnemyKeeper || data.skill.target == TargetType.FriendlyKeeper;
    }

    private bool IsAreaSkill()
    {
        return data.skill.target == TargetType.AllEnemy || data.skill.target == TargetType.AllFriendly;
    }

    /// <summary>
    /// Released over the board: a keeper skill needs its keeper under the pointer, a token skill
    /// the token HandManager selected, and a whole-side skill nothing more. BoardManager.PlayCard
    /// then charges the mana, raises PlayedCard, takes the card out of the hand and sends it (it
    /// does not apply the magic), and Play applies it.
    /// </summary>
    protected override void PlayFromHand()
    {
        PlayerToken target = hand != null ? hand.secondTokenSelected : null;
        bool targetFound = false;

        if (CanBePlayed(owner))
        {
            if (IsKeeperSkill())
                targetFound = CanTargetKeeper(GetKeeperUnderPointer());
            else if (IsAreaSkill())
                targetFound = true;
            else
                targetFound = target != null && CanTarget(target);
        }

        if (targetFound)
        {
            PlayCard(this, null, -1);
            Play(target, false);
        }
        else
        {
            MoveToHand();
            OutlineSetActive(wasOutlined);
        }
    }

    private Keeper GetKeeperUnderPointer()
    {
        RaycastHit[] hitInfo = CastRay();
        for (int i = 0; i < hitInfo.Length; i++)
        {
            Keeper k = hitInfo[i].collider.gameObject.GetComponent<Keeper>();
            if (k != null)
                return k;
        }
        return null;
    }

    /// <summary>
    /// Applies the skill and starts its FXManager effect, whose routine raises
    /// MagicAnimFinishedEvent. Keeper and whole-side skills ignore target; isRemote is true when
    /// the rival cast it, which swaps the sides of the keepers and areas.
    /// </summary>
    public void Play(PlayerToken target, bool isRemote)
    {
        CheckManagers();
        if (data == null || data.skill == null)
            return;

        Skill skill = data.skill;
        FXManager fx = FindObjectOfType<FXManager>();

        if (IsKeeperSkill() || IsAreaSkill())
        {
            skill.ApplyEffects(gm, bm, null, isRemote);
            if (fx == null)
                return;

            if (skill.target == TargetType.EnemyKeeper)
                fx.PlayShockKeeperaMagicFX(isRemote);
            else if (skill.target == TargetType.FriendlyKeeper && HasEffect<HealEffect>())
                fx.PlayHealKeeperMagicFX(isRemote);
            else if (skill.target == TargetType.FriendlyKeeper)
                fx.PlayKeeperBoostMagicFX(isRemote);
            else if (skill.target == TargetType.AllEnemy)
                fx.PlayAreaMagicFX(isRemote);
            else
                fx.PlayAreaHealMagicFX(isRemote);
        }
        else if (target != null)
        {
            // ApplyEffects refreshes the token's interface once all effects have run.
            skill.ApplyEffects(target);
            if (fx == null)
                return;

            if (skill.target == TargetType.Enemy)
                fx.PlayShockMagicFX(target.transform.position);
            else
                fx.PlayBoostMagicFX(target.transform.position);
        }
    }

    private bool HasEffect<T>() where T : StateEffectBase
    {
        foreach (StateEffectBase effect in data.skill.effectList)
        {
            if (effect is T)
                return true;
        }
        return false;
    }
}
