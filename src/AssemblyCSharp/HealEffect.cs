/*
 * Restores a fixed amount to a player token or a keeper through their HealDamage methods. Only
 * targets below their maximum can be picked, and the AI score uses the same below-maximum test.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class HealEffect : StateEffectBase
    {
        private int healAmount;

        public HealEffect(int healAmount)
        {
            this.healAmount = healAmount;
        }

        public override void ApplyEffect(PlayerToken target)
        {
            target.HealDamage(healAmount);
        }

        public override void ApplyEffect(Keeper target)
        {
            target.HealDamage(healAmount);
        }

        public override bool CanTarget(Keeper target)
        {
            // A keeper whose GetHealth equals maxHp is rejected, so a heal is never aimed at a
            // keeper at full health.
            if (target != null)
                return target.GetHealth() < target.maxHp;
            else
                return false;
        }

        public override bool CanTarget(PlayerToken target)
        {
            // For player tokens, data.defense serves as the current value and maxDefense as the
            // ceiling. Defense 3 of max 5 is accepted; 5 of 5 is not.
            if (target != null)
                return target.data.defense < target.maxDefense;
            else
                return false;
        }

        public override AIMagicOutcome RateTarget(PlayerToken target = null)
        {
            if (target != null && target.maxDefense > target.data.defense)
                return AIMagicOutcome.Heal;
            else
                return AIMagicOutcome.NoEffect;
        }

        public override int GetAmount()
        {
            return healAmount;
        }

        public override Color GetColor()
        {
            return Color.green;
        }
    }
}
