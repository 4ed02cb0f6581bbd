/*
 * Deals a fixed amount of damage to either a player token or a keeper. The AI score grows with the
 * damage, or with the attack of a token whose defense the damage reaches.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class DamageEffect : StateEffectBase
    {
        public int damage;

        public DamageEffect(int damage)
        {
            this.damage = damage;
        }

        public override void ApplyEffect(PlayerToken target)
        {
            target.TakeDamage(damage);
        }

        public override void ApplyEffect(Keeper target)
        {
            target.ReceiveDamage(damage);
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
            // The enum cast carries a plain number. Damage 3 on a token with defense 2 and attack
            // 4 scores 5+4=9, while on a token with defense 5 it scores 2+3=5. A null token also
            // takes the second branch.
            if (target != null && target.data.defense <= damage)
                return (AIMagicOutcome)(5 + target.data.attack);
            else
                return (AIMagicOutcome)(2 + damage);
        }

        public override int GetAmount()
        {
            return damage;
        }

        public override Color GetColor()
        {
            return Color.red;
        }
    }
}
