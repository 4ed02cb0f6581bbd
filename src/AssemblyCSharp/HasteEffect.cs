/*
 * Grants haste to a player token through the token's own GainHaste method. Keepers are never valid
 * targets.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class HasteEffect : StateEffectBase
    {
        public HasteEffect()
        {
        }

        public override void ApplyEffect(PlayerToken target)
        {
            target.GainHaste();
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
            // The score is Heal for a token without haste. It is NoEffect when the token already
            // has haste or is null.
            if (target == null || target.hasHaste)
                return AIMagicOutcome.NoEffect;
            else
                return AIMagicOutcome.Heal;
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
