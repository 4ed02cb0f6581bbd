/*
 * Stores an attack amount on a player token and switches on the token's matching indicator object.
 * The effect only sets the field; whatever later reads attackOverTimeAmount decides what it does.
 * Keepers can never be targeted.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class AttackOvertimeEffect : StateEffectBase
    {
        private int attack;

        public AttackOvertimeEffect(int defense)
        {
            this.attack = defense;
        }

        public override void ApplyEffect(PlayerToken target)
        {
            // This overwrites rather than adds: a token already holding 3 that receives 2 ends
            // with 2, not 5.
            target.attackOverTimeAmount = attack;
            target.attackOvertimeEffect.SetActive(true);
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
            // The score is Heal only when the new amount exceeds the stored one, for example
            // stored 1 and new 3. An equal or smaller amount, or a null token, scores NoEffect.
            if (target == null || target.attackOverTimeAmount >= attack)
                return AIMagicOutcome.NoEffect;
            else
                return AIMagicOutcome.Heal;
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
