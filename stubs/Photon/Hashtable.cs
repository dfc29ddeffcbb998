// Stand-in for the Photon client library (ExitGames.Client.Photon): Hashtable.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; TryGetValue(key, out v); return v; }
            set { base[key] = value; }
        }
    }
}
