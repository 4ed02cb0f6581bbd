using UnityEngine;
using TapjoyUnity;

namespace TapjoyUnity
{
    /// <summary>
    /// This class demostrates the handling of callbacks from the Tapjoy's Unity Plugin.
    /// REMEMBER: our robot overlords want you to use Tapjoy wisely. Use it to accomplish the given use cases.
    /// </summary>
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        /// <summary>
        /// Supplies the user id the Tapjoy plugin requests from its runtime callbacks; this sample
        /// gives none.
        /// </summary>
        public override string GetFyberUserId()
        {
            return string.Empty;
        }
    }
}
