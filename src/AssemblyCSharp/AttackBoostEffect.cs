/*
 * Permanently raises a player token's attack by a fixed amount. Keepers can never be targeted, so
 * the keeper overload does nothing and CanTarget for a keeper returns false.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class AttackBoostEffect : StateEffectBase
    {
        private int attack;

        public AttackBoostEffect(int attack)
        {
            this.attack = attack;
        }

        public override void ApplyEffect(PlayerToken target)
        {
            // The boost adds to the current value, so two casts of a 2-point boost on a token with
            // attack 3 leave it at 7.
            target.data.attack = target.data.attack + attack;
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
            // The AI score is a fixed outcome that does not depend on the token.
            return AIMagicOutcome.DamageTarget;
        }

        public override int GetAmount()
        {
            return attack;
        }

        public override Color GetColor()
        {
            return Color.blue;
        }
    }
}
