// Stands in for the store's in-app billing (Google Play billing): every purchase is answered "not paid" unless a
// test turns on Store.Pay itself. Set up with the game's product ids, the store hands back those it sells with their
// local prices (its catalogue, as the Play Console lists it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Billing
{
    public sealed class Product
    {
        public string Id;
        public decimal Price;
        public string PriceString;
    }

    public static class Store
    {
        // Only a test's own code may set this.
        public static bool Pay;

        // The store's catalogue: product id -> price in US dollars.
        static readonly Dictionary<string, decimal> Catalogue = new Dictionary<string, decimal>
        {
            ["meat1"] = 0.99m, ["meat2"] = 2.99m, ["meat3"] = 5.99m, ["meat4"] = 11.99m, ["meat5"] = 29.99m,
            ["heart1"] = 0.99m, ["heart2"] = 2.99m, ["heart3"] = 4.99m,
            ["package1"] = 1.99m, ["package2"] = 7.99m, ["package3"] = 22.99m, ["noads"] = 2.99m,
        };

        static HashSet<string> _products;

        public static void Initialize(IEnumerable<string> productIds, Action<IList<Product>> onInitialized)
        {
            _products = new HashSet<string>(productIds.Where(Catalogue.ContainsKey));
            Console.Error.WriteLine("[Billing] store ready: " + string.Join(",", _products));
            onInitialized(_products.Select(id => new Product
            {
                Id = id, Price = Catalogue[id], PriceString = "$" + Catalogue[id].ToString("0.00", CultureInfo.InvariantCulture)
            }).ToList());
        }

        public static void Purchase(string productId, Action<bool> onResult)
        {
            bool paid = Pay && _products != null && productId != null && _products.Contains(productId);
            Console.Error.WriteLine("[Billing] purchase " + productId + ": " + (paid ? "paid" : "not paid"));
            onResult(paid);
        }
    }
}
