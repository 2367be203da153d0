// Stand-in for the Prime31 billing (IAP), push (GoogleCloudMessaging) and Utils plug-ins; billing answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public override string ToString() { return "IAPProduct " + productId; }
    }

    /// <summary>The billing service: nothing is ever bought or restored here.</summary>
    public static class IAP
    {
        public static void init(string androidPublicKey) { }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            var products = androidSkus.Select(sku => new IAPProduct { productId = sku }).ToList();
            EngineHost.Post(() => completionHandler(products));
        }

        public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            EngineHost.Post(() => completionHandler(false, "unpaid: " + productId));
        }

        /// <summary>
        /// Never calls the handler in this stub, so nothing is restored; the Prime31 plug-in asks
        /// the store and reports back through the handler.
        /// </summary>
        public static void restoreCompletedTransactions(Action<string> completionHandler) { }
    }

    public static class GoogleCloudMessagingManager
    {
        public static event Action<string> registrationSucceededEvent;
        internal static void OnRegistered(string token) { registrationSucceededEvent?.Invoke(token); }
    }

    public static class GoogleCloudMessaging
    {
        /// <summary>Raises registrationSucceededEvent with a new token on a later frame.</summary>
        public static void register(string gcmSenderId)
        {
            string token = "token-" + Guid.NewGuid().ToString("N");
            EngineHost.Post(() => GoogleCloudMessagingManager.OnRegistered(token));
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj is System.Collections.IEnumerable items && !(obj is string) ? string.Join(", ", items.Cast<object>()) : obj);
        }
    }
}
