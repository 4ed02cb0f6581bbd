/*
 * Marks a player token as frozen and shows the frozen indicator. Keepers are never valid targets,
 * and the keeper overload does nothing.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class FreezeEffect : StateEffectBase
    {
        public FreezeEffect()
        {
        }

        public override void ApplyEffect(PlayerToken target)
        {
            // Only the flag and indicator are set here; nothing in this class clears them.
            target.isFrozen = true;
            target.frozenEffect.SetActive(true);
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
            // An unfrozen token scores DamageTarget. An already frozen token or a null one scores
            // NoEffect, so the AI does not spend a freeze twice.
            if (target != null && !target.isFrozen)
                return AIMagicOutcome.DamageTarget;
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
