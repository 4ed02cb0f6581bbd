/*
 * Strips a player token of the states other effects grant: taunt, haste, double strike, boosted
 * attack, raised maximum defense and both over-time amounts. Base values are restored from
 * actualData, the buff indicators are hidden and a silenced indicator is shown. The AI score
 * counts how many of those boosts are present, so a heavily buffed token scores higher. Keepers
 * are never valid targets.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class SilenceEffect : StateEffectBase
    {
        public SilenceEffect()
        {
        }

        public override void ApplyEffect(PlayerToken target)
        {
            target.hasTaunt = false;
            target.hasHaste = false;
            target.hasDoubleStrike = false;
            // maxDefense returns to its base and current defense is clamped under it. Base 3, max
            // 7 and current 6 become max 3 and current 3, while a damaged token at 2 stays at 2.
            target.maxDefense = target.actualData.defense;
            if (target.data.defense > target.maxDefense)
                target.data.defense = target.maxDefense;
            // Attack is reset to its base, which drops any AttackBoostEffect gains.
            target.data.attack = target.actualData.attack;
            target.silencedEffect.SetActive(true);
            target.doubleStrikeEffect.SetActive(false);
            // Zeroing both amounts cancels earlier AttackOvertimeEffect and DefenseOvertimeEffect
            // casts. SilenceEffect's own score then sees no over-time buff left.
            target.attackOverTimeAmount = 0;
            target.defenseOverTimeAmount = 0;
            target.attackOvertimeEffect.SetActive(false);
            target.defenseOvertimeEffect.SetActive(false);
        }

        public override void ApplyEffect(Keeper target)
        {
            ///Do nothing.
        }

        public override bool CanTarget(Keeper target)
        {
            return false;
        }

        public override bool CanTarget(PlayerToken target)
        {
            if (target != null)
                return true;
            else
                return false;
        }

        public override AIMagicOutcome RateTarget(PlayerToken target = null)
        {
            // Each active boost adds one to the count. Haste is cleared above but does not add to
            // this count.
            int counter = 0;
            if (target != null)
            {
                if (target.hasTaunt)
                    counter += 1;
                if (target.maxDefense > target.actualData.defense)
                    counter += 1;
                if (target.data.attack > target.actualData.attack)
                    counter += 1;
                if (target.hasDoubleStrike)
                    counter += 1;
                if (target.attackOverTimeAmount > 0)
                    counter += 1;
                if (target.defenseOverTimeAmount > 0)
                    counter += 1;
            }
            // The count maps to an outcome: 0 gives NoEffect, 1 gives DamageTarget, 2 gives Kill
            // and 3 or more gives MultiKill. The greater-than-2 test comes before greater-than-1,
            // so three boosts do not stop at Kill.
            if (counter == 0)
                return AIMagicOutcome.NoEffect;
            else if (counter == 1)
                return AIMagicOutcome.DamageTarget;
            else if (counter > 2)
                return AIMagicOutcome.MultiKill;
            else if (counter > 1)
                return AIMagicOutcome.Kill;
            else
                return AIMagicOutcome.NoEffect;
        }

        public override int GetAmount()
        {
            return 0;
        }

        public override Color GetColor()
        {
            return Color.blue;
        }

    }
}
