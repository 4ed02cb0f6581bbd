/*
 * Builds a skill from a JSON record by turning each positive numeric field into an effect object,
 * and routes those effects to targets chosen by the skill's target type. The entry point is
 * ApplyEffects with the two managers. It tries the acting token itself first, then a keeper, then
 * every token on one side, and the remote flag mirrors which side counts as friendly. CanTarget
 * and CanTargetBot decide whether a token may be picked, with their owner checks swapped.
 * RateTarget sums the effects' scores for AI choice.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using AssemblyCSharp;

public class Skill 
{
	/// <summary>
	/// The raw record is read only while the effect list is built.
	/// </summary>
	private JSONNode data;
	public TargetType target;
	public CardData skillHolder;

	/// <summary>
	/// The constructor fills this list once, in a fixed order with silence first. Effects run in
	/// list order, so a silence clears buffs before any boosts from the same skill are added.
	/// </summary>
	public List<StateEffectBase> effectList = new List<StateEffectBase>();

	public Skill(JSONNode rawData)
	{
		data = rawData;
		BuildEffectList();
	}

	private void BuildEffectList()
	{
		int tempDoubleStrike, tempSilence, tempTaunt, tempHaste, tempAttack, tempDefense;
		int tempDamage, tempHeal, tempFreeze, tempAttackOverTime, tempDefenseOverTime;
		int tempTarget;

		// When the text does not parse as an integer, TryParse leaves 0. That effect is then
		// skipped, and the target type falls back to its underlying value 0.
		int.TryParse(data["sk_doublestrike"].Value, out tempDoubleStrike);
		int.TryParse(data["sk_silence"].Value, out tempSilence);
		int.TryParse(data["sk_taunt"].Value, out tempTaunt);
		int.TryParse(data["sk_haste"].Value, out tempHaste);
		int.TryParse(data["sk_attack"].Value, out tempAttack);
		int.TryParse(data["sk_defense"].Value, out tempDefense);
		int.TryParse(data["sk_damage"].Value, out tempDamage);
		int.TryParse(data["sk_heal"].Value, out tempHeal);
		int.TryParse(data["sk_freeze"].Value, out tempFreeze);
		int.TryParse(data["sk_attack_overtime"].Value, out tempAttackOverTime);
		int.TryParse(data["sk_defense_overtime"].Value, out tempDefenseOverTime);
		int.TryParse(data["target"].Value, out tempTarget);

		// Only values above zero add an effect. Flag-like fields such as silence accept any
		// positive number, while amount fields pass their number on, so sk_attack 2 gives
		// AttackBoostEffect(2).
		if (tempSilence > 0)
			effectList.Add(new SilenceEffect());
		if (tempDoubleStrike > 0)
			effectList.Add(new DoubleStrikeEffect());
		if (tempTaunt > 0)
			effectList.Add(new TauntEffect());
		if (tempHaste > 0)
			effectList.Add(new HasteEffect());
		if (tempAttack > 0)
			effectList.Add(new AttackBoostEffect(tempAttack));
		if (tempDefense > 0)
			effectList.Add(new DefenseBoostEffect(tempDefense));
		if (tempDamage > 0)
			effectList.Add(new DamageEffect(tempDamage));
		if (tempHeal > 0)
			effectList.Add(new HealEffect(tempHeal));
		if (tempFreeze > 0)
			effectList.Add(new FreezeEffect());
		if (tempAttackOverTime > 0)
			effectList.Add(new AttackOvertimeEffect(tempAttackOverTime));
		if (tempDefenseOverTime > 0)
			effectList.Add(new DefenseOvertimeEffect(tempDefenseOverTime));

		// The parsed number maps straight onto TargetType by its underlying value.
		target = (TargetType) tempTarget;
	}

	public void SetHolder(CardData c)
	{
		skillHolder = c;
	}

	/// <summary>
	/// Applies all the effects available in the list on the target.
	/// </summary>
	/// <param name="selfToken">Self token.</param>
	public void ApplyEffects(GameManager gm, BoardManager bm, PlayerToken selfToken, bool remote = false)
	{
		// A self-targeting skill applies to the acting token when CanTarget accepts it, and then
		// records the play. The empty catch means an exception from GameRecorder does not undo or
		// stop the effects already applied.
		if(CanTarget(selfToken) && target == TargetType.Self && selfToken != null)
        {
			ApplyEffects(selfToken);
			try
			{
				// Local and remote plays are recorded through different GameRecorder calls that
				// take the same two ids.
				if (!remote)
                {
					GameRecorder.SendSkillDelayedUser(selfToken.data.id, selfToken.id);
				}
				else
                {
					GameRecorder.SendSkillDelayed(selfToken.data.id, selfToken.id);
				}
			}
			catch{}
        }
        else
        {
			// Any other skill first tries a keeper. GetTargetKeeper returns null unless the target
			// type names a keeper, and a null result sends control to the multi-target branch.
			Keeper k = GetTargetKeeper(gm, remote);
			if (k != null)
			{
				// The keeper receives the effects only if at least one effect accepts keepers. A
				// skill made only of taunt and aimed at a keeper therefore does nothing.
				if (CanApplyAnyEffect(k))
				{
					ApplyEffects(k);
					if (selfToken != null)
					{
						GameEventManager.SkillPlayedEvent(selfToken.transform.position, k.transform.position, this.GetSkillColor());
						GameEventManager.PlayerSkillPlayedEvent(this);
						// Only remote plays send this record, with 0 as the target id when a
						// keeper is hit.
						if (remote && selfToken != null)
						{
							GameRecorder.SendSkillPlayedEv(selfToken.data.id, 0);
						}
					}
				}
			}
			else
			{
				// Single-token target types such as Friendly or Enemy produce no effect in this
				// method.
				if (target == TargetType.AllEnemy || target == TargetType.AllFriendly)
				{
					this.ApplyEffects(GetMultipleTargets(bm, remote), selfToken);
				}
			}
		}
	}

	public int RateTarget(PlayerToken target = null)
	{
		// Each effect's enum value is added as a plain int. Damage 3 plus a defense boost of 2 on
		// a token with defense 5 totals 5+5=10, and an empty list gives 0.
		int totalRating = 0;
		foreach (StateEffectBase effect in effectList)
		{
			totalRating += (int)effect.RateTarget(target);
		}
		return totalRating;
	}

	public PlayerToken[] GetMultipleTargets(BoardManager bm, bool remote = false)
	{
		// Null is returned for every target type except AllFriendly and AllEnemy.
		PlayerToken[] tokens = null;

		if (target == TargetType.AllFriendly)
		{
			// Sides are mirrored for a remote play, so the remote player's friendly side is the
			// rival tokens on this board.
			if (!remote)
			{
				tokens = bm.GetUserTokens();
			}
			else
            {
				tokens = bm.GetRivalTokens();
            }
		}
		else if (target == TargetType.AllEnemy)
		{
			if (!remote)
			{
				tokens = bm.GetRivalTokens();
			}
			else
            {
				tokens = bm.GetUserTokens();
			}
		}

		return tokens;
	}

	public PlayerToken[] GetMultipleTargetsRemote(BoardManager bm)
	{
		// Returns the same sides as GetMultipleTargets with remote set to true.
		PlayerToken[] tokens = null;

		if (target == TargetType.AllFriendly)
        {
			tokens = bm.GetRivalTokens();
		}
		else if (target == TargetType.AllEnemy)
		{
			tokens = bm.GetUserTokens();
		}

		return tokens;
	}

	//Get keeper function
	protected Keeper GetTargetKeeper(GameManager gm, bool remote = false)
	{
		// Keepers are mirrored the same way: for a remote play, the enemy keeper is the user's
		// keeper.
		if(!remote)
        {
			if(target == TargetType.EnemyKeeper)
			{
				return gm.remoteKeeper;
			}
			else if (target == TargetType.FriendlyKeeper)
			{
				return gm.userKeeper;
			}
		}
        else
        {
			if (target == TargetType.EnemyKeeper)
			{
				return gm.userKeeper;
			}
			else if (target == TargetType.FriendlyKeeper)
			{
				return gm.remoteKeeper;
			}
		}

		return null;
	}

	/// <summary>
	/// Applies all the effects available in the list on the target.
	/// </summary>
	/// <param name="targetArray">Target.</param>
	public void ApplyEffects(PlayerToken[] targetArray, PlayerToken selfToken, bool remote = false)
	{
		PlayerToken token = null;
		// The loop walks a shallow copy of the array, so changes made to the passed array while
		// effects run do not change which tokens are visited.
		PlayerToken[] targetArrayCopy = (PlayerToken[])targetArray.Clone();

		for (int i = 0; i < targetArrayCopy.Length; i++)
		{
			token = targetArrayCopy[i];
			// Null slots and the acting token are skipped, so a whole-side buff does not land on
			// its own caster.
			if(token != null && token != selfToken)
            {
				if(selfToken != null)
                {
					GameEventManager.SkillPlayedEvent(selfToken.transform.position, token.transform.position, this.GetSkillColor());
				}

				if(remote)
                {
					GameRecorder.SendSkillPlayedEv(selfToken.data.id, token.id);
				}
				ApplyEffects(token);
				token.UpdateInterfaceData();
			}
		}
	}

	/// <summary>
	/// Applies all the effects available in the list on the target.
	/// </summary>
	/// <param name="target">Target.</param>
	public void ApplyEffects(PlayerToken target)
	{
		if (target != null)
		{
			// Null entries are skipped. Each applied effect raises its own trigger event at the
			// target's position, and the interface is refreshed once afterwards.
			foreach(StateEffectBase effect in effectList)
			{
				if (effect != null)
				{
					effect.ApplyEffect(target);
					GameEventManager.CardSkillTriggeredEvent(effect, target.transform.position);
				}
			}
			target.UpdateInterfaceData();
		}
	}

	/// <summary>
	/// Applies all the effects available in the list on the target.
	/// </summary>
	/// <param name="target">Target.</param>
	public void ApplyEffects(Keeper target)
	{
		if (target != null)
		{
			// This works the same way as the token overload, but calls each effect's keeper
			// overload, which several effects leave empty.
			foreach (StateEffectBase effect in effectList)
			{
				if (effect != null)
				{
					effect.ApplyEffect(target);
					GameEventManager.CardSkillTriggeredEvent(effect, target.transform.position);
				}
			}
			target.UpdateInterfaceData();
		}
	}

	public bool CanApplyAnyEffect(PlayerToken target)
	{
		// Returns true as soon as one effect accepts the target; an empty list gives false.
		foreach (StateEffectBase effect in effectList)
		{
			if (effect.CanTarget(target))
				return true;
		}

		return false;
	}

	public bool CanApplyAnyEffect(Keeper target)
	{
		foreach (StateEffectBase effect in effectList)
		{
			if (effect.CanTarget(target))
				return true;
		}

		return false;
	}

	public bool CanTarget(Keeper keep)
	{
		// A keeper is valid only for the two keeper target types, and only if some effect accepts
		// keepers.
		if (target == TargetType.EnemyKeeper && this.CanApplyAnyEffect(keep))
		{
				return true;
		}

		if(target == TargetType.FriendlyKeeper && this.CanApplyAnyEffect(keep))
		{
				return true;
		}

		return false;
	}

	public bool CanTarget(PlayerToken token)
	{
		// The checks run in order. Keeper target types reject tokens outright, then a token that
		// no effect accepts or that is blocked is rejected, and only then does the target type
		// decide.
		if (target == TargetType.EnemyKeeper)
		{
			return false;
		}

		if(target == TargetType.FriendlyKeeper)
		{
			return false;
		}

		if (token != null && !this.CanApplyAnyEffect(token))
		{
			return false;
		}

		if (token != null && token.IsBlocked())
		{
			return false;
		}

		if(target == TargetType.NoTarget)
		{
			return true;
		}

		// A null token passes only for AllEnemy or AllFriendly, because NoTarget has already
		// returned true. This lets a whole-side skill be checked without a chosen token.
		if (token == null)
		{
			if (target == TargetType.AllEnemy || target == TargetType.AllFriendly)
			{
				return true;
			}
		}

		// Self accepts any non-null token here without checking who owns it.
		if(token != null && this.target == TargetType.Self)
		{
			return true;
		}

		// User-owned tokens count as friendly and remote-owned tokens as enemies.
		if(token != null && token.owner is UserPlayer)
		{
			if( target == TargetType.Friendly || target == TargetType.AllFriendly)
			{
				return true;
			}
		}

		if(token != null && token.owner is RemotePlayer)
		{
			if( target == TargetType.Enemy || target == TargetType.AllEnemy)
			{
				return true;
			}
		}
		return false;
	}

	public bool CanTargetBot(PlayerToken token)
	{
		if (target == TargetType.EnemyKeeper)
		{
			return false;
		}

		if(target == TargetType.FriendlyKeeper)
		{
			return false;
		}

		if (token != null && !this.CanApplyAnyEffect(token))
		{
			return false;
		}

		if (token != null && token.IsBlocked())
		{
			return false;
		}

		if(target == TargetType.NoTarget)
		{
			return true;
		}

		if (token == null)
		{
			if (target == TargetType.AllEnemy || target == TargetType.AllFriendly)
			{
				return true;
			}
		}

		if(token != null && this.target == TargetType.Self)
		{
			return true;
		}

		// These owner checks are swapped from CanTarget: remote-owned tokens count as friendly and
		// user-owned tokens as enemies.
		if(token != null && token.owner is RemotePlayer)
		{
			if( target == TargetType.Friendly || target == TargetType.AllFriendly)
			{
				return true;
			}
		}

		if(token != null && token.owner is UserPlayer)
		{
			if( target == TargetType.Enemy || target == TargetType.AllEnemy)
			{
				return true;
			}
		}
		return false;
	}

	public Color GetSkillColor()
    {
		// The first effect decides the color, so a skill built with silence and damage shows blue
		// rather than red. An empty list falls back to blue.
		foreach (StateEffectBase ef in effectList)
			return ef.GetColor();

		return Color.blue;
	}
}
