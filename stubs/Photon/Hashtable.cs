// PUN client stand-in: ExitGames.Client.Photon.Hashtable, the Photon Hashtable that events and
// custom properties carry (a Dictionary<object, object> whose indexer gives null for a missing key).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }
}
