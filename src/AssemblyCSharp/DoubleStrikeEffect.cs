/*
 * Gives a player token the double-strike flag and shows its indicator. A token that already has
 * the flag cannot be targeted, and keepers never can. The AI score is based on the token's attack.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class DoubleStrikeEffect : StateEffectBase
    {
        public DoubleStrikeEffect()
        {
        }

        public override void ApplyEffect(PlayerToken target)
        {
            target.hasDoubleStrike = true;
            target.doubleStrikeEffect.SetActive(true);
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
            // The flag is set only once, because a token that already carries it is rejected here.
            if (target != null)
                return !target.hasDoubleStrike;
            else
                return false;
        }

        public override AIMagicOutcome RateTarget(PlayerToken target = null)
        {
            // A token that can attack now scores 2 more than its attack, so attack 3 gives 5. This
            // first branch does not look at hasDoubleStrike. A token that cannot attack yet scores
            // just its attack, unless it already has the flag.
            if (target != null && target.CanAttack())
                return (AIMagicOutcome)(2 + target.data.attack);
            else if (target != null && !target.hasDoubleStrike)
                return (AIMagicOutcome)target.data.attack;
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
