/*
 * Stores a defense amount on a player token and switches on the token's matching indicator object.
 * It sets a field rather than changing defense immediately. Keepers are never valid targets, and
 * the keeper overload does nothing.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class DefenseOvertimeEffect : StateEffectBase
    {
        private int defense;

        public DefenseOvertimeEffect(int defense)
        {
            this.defense = defense;
        }

        public override void ApplyEffect(PlayerToken target)
        {
            // Assigning replaces any earlier amount: stored 4 followed by a new 1 leaves 1.
            target.defenseOverTimeAmount = defense;
            target.defenseOvertimeEffect.SetActive(true);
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
            // The score is Heal only when the new amount is larger than what the token already
            // holds, for example stored 0 and new 2. Otherwise, or for a null token, it is
            // NoEffect.
            if (target == null || target.defenseOverTimeAmount >= defense)
                return AIMagicOutcome.NoEffect;
            else
                return AIMagicOutcome.Heal;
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
