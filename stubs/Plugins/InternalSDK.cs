// Stand-in for the native SDK behind PluginManager.internalSDk: the system alert dialog, the
// store's rating page and network reachability. Not the real SDK: the alert and the rating request
// are each one line of the record.
using UnityEngine;

namespace Plugins
{
    public class InternalSDK
    {
        /// <summary>Whether the network is reachable; a setting of the stand-in (a test may switch
        /// it off).</summary>
        public static bool networkAvailable = true;

        public void popAlertDialog(string msg) { StandIn.Log("alert: " + msg); }

        public void rateUs() { StandIn.Log("rate us: store page requested"); }
    }
}
