// Stand-in for the Unity engine's analytics, ads and purchasing services: plain replacements that
// log what they are asked. No service is reached. The ad service has an ad ready and reports it
// watched; the store answers unpaid. Only a test's own call may set other answers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        internal static bool s_Ready = true;
        internal static ShowResult s_Result = ShowResult.Finished;

        public static bool IsReady(string placementId) { return s_Ready; }

        /// <summary>
        /// An ad that is not ready fails.
        /// </summary>
        public static void Show(string placementId, ShowOptions options)
        {
            var result = s_Ready ? s_Result : ShowResult.Failed;
            Debug.Log("Advertisement.Show: " + placementId + " " + result);
            options.resultCallback?.Invoke(result);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public class Product
    {
        public string id { get; }
        public Product(string id) { this.id = id; }
    }

    public class ProductEvent : UnityEvent<Product> { }

    /// <summary>
    /// The store: every purchase is unpaid unless a test has set it to pay.
    /// </summary>
    internal static class Store
    {
        internal static bool s_Pays;
    }

    /// <summary>
    /// A purchase button: a click asks the store for the product and raises one of its two events.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public ProductEvent onPurchaseComplete = new ProductEvent();
        public ProductEvent onPurchaseFailed = new ProductEvent();

        private void Awake() { GetComponent<Button>().onClick.AddListener(Purchase); }

        private void Purchase()
        {
            var product = new Product(productId);
            Debug.Log("Store: " + productId + (Store.s_Pays ? " paid" : " unpaid"));
            if (Store.s_Pays)
                onPurchaseComplete.Invoke(product);
            else
                onPurchaseFailed.Invoke(product);
        }
    }
}
