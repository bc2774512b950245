// Stand-in for the native billing (in-app purchase) service behind PluginManager. Not the real
// store: it answers unpaid. A purchase request starts and, a second later, ends and never succeeds; a restore
// gives back only what the account owns, which is nothing unless a test's own call says so.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Plugins
{
    public class BillingPlugin
    {
        /// <summary>The store of this process.</summary>
        public static readonly BillingPlugin Instance = new BillingPlugin();

        readonly List<string> m_owned = new List<string>();

        /// <summary>A store request (purchase or restore) has started / has ended.</summary>
        public event Action RequestStarted;
        public event Action RequestEnded;
        /// <summary>The store confirms a purchase of this product id.</summary>
        public event Action<string> Purchased;
        /// <summary>A restore has finished with the product ids the account owns.</summary>
        public event Action<string[]> Restored;

        /// <summary>Asks to buy a product: nobody pays, so the request ends a second later without a
        /// purchase.</summary>
        public void Purchase(string productId)
        {
            if (RequestStarted != null) RequestStarted();
            StandIn.Later(1f, () =>
            {
                StandIn.Log("store: purchase of " + productId + " requested, not paid");
                if (RequestEnded != null) RequestEnded();
            });
        }

        /// <summary>Asks for the products the account owns; the answer comes a second later.</summary>
        public void Restore()
        {
            if (RequestStarted != null) RequestStarted();
            StandIn.Later(1f, () =>
            {
                string[] owned = m_owned.ToArray();
                StandIn.Log("store: restore requested, " + owned.Length + " restored");
                if (Restored != null) Restored(owned);
                if (RequestEnded != null) RequestEnded();
            });
        }

        /// <summary>For tests only: the store confirms that the account bought this product, as it
        /// would after a paid purchase. Nothing in the game calls it.</summary>
        public void MarkOwned(string productId)
        {
            if (!m_owned.Contains(productId)) m_owned.Add(productId);
            if (Purchased != null) Purchased(productId);
        }
    }
}
