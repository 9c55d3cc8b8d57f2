// Stands in for OpenIAB's OpenIABEventManager: the store's answers, raised as C# events on the frame after
// the call (the object carrying it is made on first use and kept across scenes).
using System;
using System.Collections;
using UnityEngine;

namespace OnePF
{
    public class OpenIABEventManager : MonoBehaviour
    {
        #region Events

        public static event Action billingSupportedEvent;
        /// <summary>
        /// This event and queryInventoryFailedEvent are never raised in this stub, unlike the
        /// plug-in, which raises them when billing or the inventory query fails.
        /// </summary>
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        #endregion


        #region Private variables

        private static OpenIABEventManager instance = null;

        #endregion


        #region Answers

        internal static void OnBillingSupported()
        {
            answer(() => billingSupportedEvent?.Invoke());
        }

        internal static void OnQueryInventorySucceeded(Inventory inInventory)
        {
            answer(() =>
            {
                queryInventorySucceededEvent?.Invoke(inInventory);
                inInventory.Dispose();
            });
        }

        internal static void OnPurchaseSucceeded(Purchase inPurchase)
        {
            answer(() => purchaseSucceededEvent?.Invoke(inPurchase));
        }

        internal static void OnPurchaseFailed(string inMessage)
        {
            answer(() => purchaseFailedEvent?.Invoke(inMessage));
        }

        internal static void OnConsumePurchaseSucceeded(Purchase inPurchase)
        {
            answer(() => consumePurchaseSucceededEvent?.Invoke(inPurchase));
        }

        internal static void OnConsumePurchaseFailed(string inMessage)
        {
            answer(() => consumePurchaseFailedEvent?.Invoke(inMessage));
        }

        private static void answer(Action inAnswer)
        {
            if (instance == null)
            {
                var carrier = new GameObject("OpenIABEventManager");
                DontDestroyOnLoad(carrier);
                instance = carrier.AddComponent<OpenIABEventManager>();
            }
            // Each answer waits one frame on a coroutine, so a caller that subscribes right after
            // its request still hears it; in the plug-in, answers come whenever the native store
            // replies.
            instance.StartCoroutine(nextFrame(inAnswer));
        }

        private static IEnumerator nextFrame(Action inAnswer)
        {
            yield return null;
            inAnswer();
        }

        #endregion


        #region Monobehaviours

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        #endregion
    }
}
