/*
 * Raises a target's maximum and then heals by the same amount, so the gain also reaches the
 * current value. It works on player tokens through maxDefense and on keepers through maxHp, and
 * any non-null target is accepted.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class DefenseBoostEffect : StateEffectBase
    {
        private int defense;

        public DefenseBoostEffect(int defense)
        {
            this.defense = defense;
        }

        public override void ApplyEffect(PlayerToken target)
        {
            // The maximum is raised before the heal, so the heal is applied against the new
            // ceiling. For example, max 4 becomes 6 before 2 is healed.
            target.maxDefense = target.maxDefense + defense;
            target.HealDamage(defense);
        }

        public override void ApplyEffect(Keeper target)
        {
            target.maxHp += defense;
            target.HealDamage(defense);
        }

        public override bool CanTarget(Keeper target)
        {
            if (target != null)
                return true;
            else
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
            // The score ignores the token: a boost of 2 always scores 3+2=5.
            return (AIMagicOutcome)(3 + defense);
        }

        public override int GetAmount()
        {
            return defense;
        }

        public override Color GetColor()
        {
            return Color.blue;
        }
    }
}
