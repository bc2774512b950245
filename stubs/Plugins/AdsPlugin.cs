// Stand-in for the native ad service (banner, interstitial "candy" ads, rewarded videos) behind
// PluginManager. Not the real SDK: it never shows an ad, so it never calls back either.
using System;

namespace Plugins
{
    public class AdsPlugin
    {
        /// <summary>Raised with the ad type code when an ad appears, is about to close, and has
        /// closed; with the reward (item, amount, skipped) after a rewarded video. No ad is ever
        /// shown here, so none of them is raised.</summary>
        public event Action<int> AdShown;
        public event Action<int> AdWillClose;
        public event Action<int> AdClosed;
        public event Action<string, int, bool> Rewarded;

        /// <summary>Asks for an ad of the given type; false: no ad appeared.</summary>
        public bool ShowAd(int adType) { return false; }

        /// <summary>Asks for a rewarded video; false: none is ready.</summary>
        public bool ShowRewardAd() { return false; }

        /// <summary>Asks for the cross-promotion page shown in place of a missing rewarded video;
        /// it is an ad too, and none is shown.</summary>
        public void ShowCrossPromo() { }
    }
}
