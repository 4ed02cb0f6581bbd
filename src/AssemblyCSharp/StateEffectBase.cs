/*
 * Defines what every effect must provide: applying itself to a player token or a keeper, saying
 * whether each can be targeted, scoring a token for the AI, and reporting an amount and a display
 * color.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public abstract class StateEffectBase : object
    {
        public abstract void ApplyEffect(PlayerToken target);
        public abstract void ApplyEffect(Keeper target);
        public abstract bool CanTarget(Keeper target);
        public abstract bool CanTarget(PlayerToken target);
        public abstract AIMagicOutcome RateTarget(PlayerToken target = null);
        public abstract int GetAmount();
        public abstract Color GetColor();
    }
}
