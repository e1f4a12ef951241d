/*
 * Runs the skin selection window. It builds one UISkinCell per configured skin, handles the select
 * and buy clicks those cells pass up, and reacts to finished skin purchases. Buying maps skin ids
 * 3 to 8 to purchaser methods. The purchaser's completion event returns a product id, which is
 * mapped back to the same ids; that skin is made current and every cell is refreshed. On enable
 * the current skin is remembered. On disable the game manager is refreshed, and a skin mission
 * check runs only if the skin changed while the window was open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace net.priririx.lines2k.UI
{
    public class UISkins : UIWindow
    {
        [SerializeField] Assets.Scripts.Synonia.Data.GameSkins skins;
        [SerializeField] Assets.Scripts.Synonia.GameManager gameManager;
        [SerializeField] UIController uiController;
        [SerializeField] Assets.Scripts.Synonia.Purchaser purchaser;
        [SerializeField] Assets.Scripts.Synonia.Data.SoundManager soundManager;

        [SerializeField] UISkinCell cellTemplate;
        [SerializeField] Transform content;
        /// <summary>
        /// Null until Init runs; after that it holds one cell per entry in skins.Skins, in list
        /// order.
        /// </summary>
        private List<UISkinCell> cells;

        /// <summary>
        /// The skin current when the window opened, compared with the current skin on close.
        /// </summary>
        private int prevSkinId;

        void Start()
        {
            Init();
        }

        void OnEnable()
        {
            // Purchase results are handled only while the window is enabled; OnDisable removes the
            // handler.
            purchaser.OnBuySkinCompleted += Purchase_OnBuySkinCompleted;

            prevSkinId = ResourceManager.Instance.CurrentSkin;
        }

        void OnDisable()
        {
            if (purchaser != null)
            {
                purchaser.OnBuySkinCompleted -= Purchase_OnBuySkinCompleted;
            }

            if (!ResourceManager.IsNull)
            {
                // Refresh runs on every close, even if no skin changed.
                gameManager.Refresh();

                // The mission check runs only on a real change. For example, opening with skin 2
                // and closing with skin 5 checks skin 5; opening and closing with 2 checks
                // nothing.
                if (prevSkinId != ResourceManager.Instance.CurrentSkin)
                {
                    ResourceManager.Instance.Mission.VerificationFinishOfMission(TypeVerification.Skin, ResourceManager.Instance.CurrentSkin, null);
                }
            }
        }

        void Init()
        {
            // This guard stops a second Init call from building duplicate cells.
            if (cells == null)
            {
                cells = new List<UISkinCell>();

                for (int i = 0; i < skins.Skins.Count; i++)
                {
                    GameObject templ = Instantiate(cellTemplate.gameObject);
                    UISkinCell cell = templ.GetComponent<UISkinCell>();

                    // The new cell's OnEnable already ran inside Instantiate with no skin bound,
                    // so Set must bind the skin and redraw its buttons.
                    cell.Set(this, skins.Skins[i]);

                    templ.transform.SetParent(content, false);

                    cells.Add(cell);
                }
            }
        }

        public void OnBuySkin(int id)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, PririRix.Lang.LangManager.Instance.Get("NoInternetConnection"), delegate
                {
                    uiController.AnimHideMessagePopup();
                }, delegate
                {
                    uiController.AnimHideMessagePopup();
                });
                uiController.AnimShowMessagePopup();
            }
            else
            {
                // Only ids 3 to 8 have store products; any other id starts no purchase here.
                switch (id)
                {
                    case 3:
                        purchaser.BuyTalkingBubblesSkin();
                        break;
                    case 4:
                        purchaser.BuyLoneCabinSkin();
                        break;
                    case 5:
                        purchaser.BuyMountainSkin();
                        break;
                    case 6:
                        purchaser.BuyRomanticSkin();
                        break;
                    case 7:
                        purchaser.BuySkyWithoutMenSkin();
                        break;
                    case 8:
                        purchaser.BuyWinterSkin();
                        break;
                }
            }

            // The click sound plays in every case, including offline and unmapped ids.
            soundManager.PlaySound("UIClick");
        }

        public void OnAlreadySelectedSkin(int id)
        {
            soundManager.PlaySound("UINegativeClick");
        }

        public void OnSelectSkin(int id)
        {
            string s = "Skin_" + id;
            // Only an owned skin becomes current. The first time a skin is used, it is added to
            // UsedSkins and saved, which also hides skin 10's "new" sticker. Clicking an unowned
            // skin only refreshes the cells and plays the sound.
            if (ResourceManager.Instance.ShopSkinValues.ContainsKey(s) && ResourceManager.Instance.ShopSkinValues[s].Equals("1"))
            {
                ResourceManager.Instance.CurrentSkin = id;

                if(!ResourceManager.Instance.UsedSkins.ContainsKey(s))
                {
                    ResourceManager.Instance.UsedSkins.Add(s, "1");

                    ResourceManager.Instance.Save();
                }

                // The skin list is indexed by id, so a skin's position in the list must equal its
                // id.
                GameAnalytics.Instance.TrackUseSkin(skins.Skins[id].Name);
            }

            foreach (UISkinCell item in cells)
            {
                item.UpdateButtons();
            }

            soundManager.PlaySound("UIClick");
        }

        void Purchase_OnBuySkinCompleted(string productId)
        {
            // The product ids map to the same skin ids that OnBuySkin and GetPriceById use; for
            // example, the winter product gives 8. An unknown product leaves 0, which the check
            // below treats as no skin.
            int id = 0;
            switch (productId)
            {
                case "com.norsano.twodots.talkbubble":
                    id = 3;
                    break;
                case "com.norsano.twodots.lonecabin":
                    id = 4;
                    break;
                case "com.norsano.twodots.mountain":
                    id = 5;
                    break;
                case "com.norsano.twodots.romantic":
                    id = 6;
                    break;
                case "com.norsano.twodots.skywithoutmen":
                    id = 7;
                    break;
                case "com.norsano.twodots.winter":
                    id = 8;
                    break;
            }
            if (id != 0)
            {
                // A bought skin becomes current at once, without the ownership check that
                // OnSelectSkin does.
                ResourceManager.Instance.CurrentSkin = id;
                
                // An achievement is reported on every completed skin purchase.
                GameServicesIntegration.Instance.ReportAchievement("YOUR_ACHIEVEMENT_ID");

                foreach (UISkinCell item in cells)
                {
                    item.UpdateButtons();
                }

                GameAnalytics.Instance.TrackUnlockSkin(skins.Skins[id].Name);
                GameAnalytics.Instance.TrackUseSkin(skins.Skins[id].Name);
            }
        }

        /// <summary>
        /// Uses the same id-to-product mapping as Purchase_OnBuySkinCompleted, here to fetch store
        /// metadata.
        /// </summary>
        public string GetPriceById(int id)
        {
            ProductMetadata productMetadata = null;
            switch (id)
            {
                case 3:
                    productMetadata = purchaser.GetMetadataByProductId("com.norsano.twodots.talkbubble");
                    break;
                case 4:
                    productMetadata = purchaser.GetMetadataByProductId("com.norsano.twodots.lonecabin");
                    break;
                case 5:
                    productMetadata = purchaser.GetMetadataByProductId("com.norsano.twodots.mountain");
                    break;
                case 6:
                    productMetadata = purchaser.GetMetadataByProductId("com.norsano.twodots.romantic");
                    break;
                case 7:
                    productMetadata = purchaser.GetMetadataByProductId("com.norsano.twodots.skywithoutmen");
                    break;
                case 8:
                    productMetadata = purchaser.GetMetadataByProductId("com.norsano.twodots.winter");
                    break;
            }
            // The price text is the currency symbol for the store's ISO code followed by its
            // localized price. If the id is unmapped or the purchaser returns no metadata, the
            // fixed "0.99 $" text is used instead.
            if (productMetadata != null)
                 return CurrencyHelper.GetCurrencySymbol(productMetadata.isoCurrencyCode) + productMetadata.localizedPrice;
            else return "0.99 $";
        }
    }

}
