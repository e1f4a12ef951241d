/*
 * Registers the store catalogue on wake and turns confirmed purchases into saved rewards. The
 * store answers initialization through OnInitialized, which keeps the controller and extensions
 * that every buy, metadata and restore call depends on. Until then those calls log, return null or
 * do nothing. ProcessPurchase finds the product id in the parallel arrays, applies the matching
 * reward through ResourceManager, saves, and raises OnBuySkinCompleted for skins.
 */
using System;
using net.priririx.lines2k;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Synonia
{
    /// <summary>
    /// In-app purchases: remove ads, four packs of stars and the six paid skins (ids 3 to 8). A
    /// purchase the store confirms is granted and saved; a failed one grants nothing.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        private const string REMOVE_ADS = "com.norsano.twodots.removeads";
        private const string SMALL_COINS_PACK = "com.norsano.twodots.smallcoinspack";
        private const string BIG_COINS_PACK = "com.norsano.twodots.bigcoinspack";
        private const string LARGE_COINS_PACK = "com.norsano.twodots.largecoinspack";
        private const string HUGE_COINS_PACK = "com.norsano.twodots.hugecoinspack";

        /// <summary>
        /// Product ids of the skins 3 to 8, in order.
        /// </summary>
        private static readonly string[] SKINS =
        {
            "com.norsano.twodots.talkbubble", "com.norsano.twodots.lonecabin", "com.norsano.twodots.mountain",
            "com.norsano.twodots.romantic", "com.norsano.twodots.skywithoutmen", "com.norsano.twodots.winter"
        };

        private static readonly string[] COINS_PACKS = { SMALL_COINS_PACK, BIG_COINS_PACK, LARGE_COINS_PACK, HUGE_COINS_PACK };
        /// <summary>
        /// Stars per pack, index for index with COINS_PACKS: the third pack, for example, pays 600.
        /// </summary>
        private static readonly int[] COINS_PACK_STARS = { 100, 250, 600, 1500 };

        /// <summary>
        /// Null until OnInitialized runs; every use checks it first.
        /// </summary>
        private IStoreController storeController;
        private IExtensionProvider storeExtensionProvider;

        /// <summary>
        /// Raised with the product id after a skin purchase has been saved.
        /// </summary>
        public event Action<string> OnBuySkinCompleted;

        private void Awake()
        {
            ReinitializePurchasing();
        }

        public void ReinitializePurchasing()
        {
            // Remove-ads and skins are registered as non-consumable and star packs as consumable,
            // so only the packs can be bought repeatedly.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(REMOVE_ADS, ProductType.NonConsumable);
            foreach (var pack in COINS_PACKS)
                builder.AddProduct(pack, ProductType.Consumable);
            foreach (var skin in SKINS)
                builder.AddProduct(skin, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public ProductMetadata GetMetadataByProductId(string productId)
        {
            // Null when the store is not initialized yet or the id is not in the catalogue.
            var product = storeController == null ? null : storeController.products.WithID(productId);
            return product == null ? null : product.metadata;
        }

        public void BuyRemoveAds() { BuyProductID(REMOVE_ADS); }
        public void BuySmallCoinsPack() { BuyProductID(SMALL_COINS_PACK); }
        public void BuyBigCoinsPack() { BuyProductID(BIG_COINS_PACK); }
        public void BuyLargeCoinsPack() { BuyProductID(LARGE_COINS_PACK); }
        public void BuyHugeCoinsPack() { BuyProductID(HUGE_COINS_PACK); }
        public void BuyTalkingBubblesSkin() { BuyProductID(SKINS[0]); }
        public void BuyLoneCabinSkin() { BuyProductID(SKINS[1]); }
        public void BuyMountainSkin() { BuyProductID(SKINS[2]); }
        public void BuyRomanticSkin() { BuyProductID(SKINS[3]); }
        public void BuySkyWithoutMenSkin() { BuyProductID(SKINS[4]); }
        public void BuyWinterSkin() { BuyProductID(SKINS[5]); }

        public void RestorePurchases()
        {
            // Restoring needs the extensions from initialization; before that the call is dropped.
            if (storeExtensionProvider == null)
                return;
            storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
            {
                Debug.Log("RestorePurchases: " + result);
            });
        }

        private void BuyProductID(string productId)
        {
            var product = storeController == null ? null : storeController.products.WithID(productId);
            // A product missing from the catalogue or not open to purchase is logged and skipped,
            // so no purchase starts.
            if (product != null && product.availableToPurchase)
                storeController.InitiatePurchase(product);
            else
                Debug.Log("BuyProductID: not purchasing " + productId);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensionProvider = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Purchasing failed to initialize: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var rm = ResourceManager.Instance;
            var productId = args.purchasedProduct.definition.id;
            // IndexOf gives -1 for an id not in the array, so at most one of pack and skin is zero
            // or more.
            int pack = Array.IndexOf(COINS_PACKS, productId);
            int skin = Array.IndexOf(SKINS, productId);

            if (productId == REMOVE_ADS)
                rm.IsNoAds = true;
            else if (pack >= 0)
                rm.Stars += COINS_PACK_STARS[pack];
            else if (skin >= 0)
                rm.ShopSkinValues["Skin_" + (skin + 3)] = "1";
            // Saving comes before Complete is returned, so the reward is stored by the time the
            // store treats the purchase as finished.
            rm.Save();

            // Fired after saving, so handlers already see the skin as owned.
            if (skin >= 0)
                OnBuySkinCompleted?.Invoke(productId);
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Only logged; nothing is granted for a failed purchase.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
        }
    }
}
