using UnityEngine;

namespace AssemblyCSharp
{
    public class TauntEffect : StateEffectBase
    {
        public TauntEffect()
        {
        }

        public override void ApplyEffect(PlayerToken target)
        {
            // Only the flag is set. Unlike freeze or silence, no marker object is switched on.
            target.hasTaunt = true;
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
            // A piece that already taunts is rejected here and scores nothing in RateTarget, so
            // the two checks agree.
            if (target != null)
                return !target.hasTaunt;
            else
                return false;
        }

        public override AIMagicOutcome RateTarget(PlayerToken target = null)
        {
            if (target == null || target.hasTaunt)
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
