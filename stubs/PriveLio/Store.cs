// Stand-in for PriveLio's store (in-app billing): nothing can be bought here, so every purchase answers unpaid.
using System;

namespace PriveLio
{
    public class ShopItem
    {
        public class Package
        {
            public string itemId;
            public int count;
            public Package(string itemId, int count) { this.itemId = itemId; this.count = count; }
        }

        public string id;
        public bool consumable;
        public Package[] rewards;
        string priceId;

        public ShopItem(string id, bool consumable, string priceId, params Package[] rewards)
        {
            this.id = id; this.consumable = consumable; this.priceId = priceId; this.rewards = rewards;
        }

        public string GetPriceID() { return priceId; }
    }
}

namespace PriveLio.Store
{
    public class UncleBill
    {
        static readonly ShopItem[] catalogue =
        {
            new ShopItem("adfree", false, "com.privelio.hexa.adfree", new ShopItem.Package("adfree", 1)),
        };

        public PlatformContext.StoreType storeType = PlatformContext.StoreType.GoogleStore;

        public ShopItem GetShopItemByID(string id)
        {
            ShopItem item = Array.Find(catalogue, s => s.id == id);
            Console.WriteLine("[store] GetShopItemByID " + id + " -> " + (item == null ? "none" : item.GetPriceID()));
            return item;
        }

        public static void AskForBuy(string priceId, bool consumable, Action<bool> callback)
        {
            Console.WriteLine("[store] AskForBuy " + priceId + " -> unpaid");
            if (callback != null) callback(false);
        }

        public static void RestoreAllPurchases(Action<string[]> callback)
        {
            // Nothing was bought: null, which the callers read as "nothing to restore".
            Console.WriteLine("[store] RestoreAllPurchases -> nothing");
            if (callback != null) callback(null);
        }

        public static void OpenStore()
        {
            Console.WriteLine("[store] open store page");
        }
    }
}
