// Stands in for the store's in-app billing (Google Play billing): every purchase is answered "not paid" unless a
// test turns on Store.Pay itself. The store knows the product ids it was set up with, but not their local prices.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Billing
{
    public static class Store
    {
        // Only a test's own code may set this.
        public static bool Pay;

        static HashSet<string> _products;

        public static void Initialize(IEnumerable<string> productIds, Action<bool> onInitialized)
        {
            _products = new HashSet<string>(productIds);
            Console.Error.WriteLine("[Billing] store ready: " + string.Join(",", _products));
            onInitialized(true);
        }

        public static void Purchase(string productId, Action<bool> onResult)
        {
            bool paid = Pay && _products != null && _products.Contains(productId);
            Console.Error.WriteLine("[Billing] purchase " + productId + ": " + (paid ? "paid" : "not paid"));
            onResult(paid);
        }
    }
}
