/*
 * Draws one skin entry in the skin list: its localized title, colors, background, three sample
 * items, and whichever of the buy, use or selected controls fits. UISkins calls Set once per cell
 * to bind the skin and build the samples. The cell's click methods pass the skin id back to
 * UISkins, which then calls UpdateButtons on every cell. OnEnable refreshes the buttons and texts,
 * and both refreshes cope with a cell that has no skin bound yet.
 */
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UISkinCell : MonoBehaviour
    {

        [SerializeField] Text title;
        [SerializeField] Image background;
        [SerializeField] RectTransform content;
        [SerializeField] GameObject newStiker;

        [Header("Buttons")]
        [SerializeField] GameObject selected;
        [SerializeField] Text selectedText;
        [SerializeField] GameObject useBtn;
        [SerializeField] Text useText;
        [SerializeField] GameObject buyBtn;
        [SerializeField] Text cost;

        UISkins uiSkins;
        Assets.Scripts.Synonia.Data.Skin skin;
        UIGridItem item1;
        UIGridItem item2;
        UIGridItem item3;

        /// <summary>
        /// Fixed spots inside content for the three samples: two side by side at y 6, and one
        /// centered below at y -34.
        /// </summary>
        Vector2 anchoredPos1 = new Vector2(-32, 6);
        Vector2 anchoredPos2 = new Vector2(32, 6);
        Vector2 anchoredPos3 = new Vector2(0, -34);

        void OnEnable()
        {
            UpdateButtons();

            LanguageManager_OnChangeLanguage(PririRix.Lang.LangManager.Instance);
        }

        public void Set(UISkins uiSkins, Assets.Scripts.Synonia.Data.Skin skin)
        {
            this.uiSkins = uiSkins;
            this.skin = skin;

            title.text = PririRix.Lang.LangManager.Instance.Get("Skin" + skin.Name);
            title.color = skin.UIShopTitleColor;
            background.color = skin.BackgroundColor;
            background.sprite = skin.BackgroundSprite;

            // Each sample is a fresh copy of the skin's prefab, given the value 2, 4 or 8 in turn.
            // Passing false to SetParent keeps its local layout, so the anchoredPosition applies
            // inside content.
            item1 = Instantiate(skin.UIItemPrefab);
            item1.transform.SetParent(content, false);
            item1.UpdateValues(skin, 2);
            item1.RectTr.anchoredPosition = anchoredPos1;

            item2 = Instantiate(skin.UIItemPrefab);
            item2.transform.SetParent(content, false);
            item2.UpdateValues(skin, 4);
            item2.RectTr.anchoredPosition = anchoredPos2;

            item3 = Instantiate(skin.UIItemPrefab);
            item3.transform.SetParent(content, false);
            item3.UpdateValues(skin, 8);
            item3.RectTr.anchoredPosition = anchoredPos3;

            UpdateButtons();
        }

        public void SelectSkin()
        {
            uiSkins.OnSelectSkin(skin.Id);
        }

        public void BuySkin()
        {
            uiSkins.OnBuySkin(skin.Id);
        }

        public void AlreadySelectedSkin()
        {
            uiSkins.OnAlreadySelectedSkin(skin.Id);
        }

        public void UpdateButtons()
        {
            // The skin is null until Set runs. Instantiate already fires OnEnable before UISkins
            // calls Set, so this guard keeps that first call harmless.
            if (skin != null)
            {
                string s = "Skin_" + skin.Id;

                // A value of "1" under "Skin_<id>" marks the skin as owned. Owned and current
                // shows the selected mark; owned but not current shows the use button; not owned
                // shows the price from UISkins and the buy button.
                if (ResourceManager.Instance.ShopSkinValues[s].Equals("1"))
                {
                    buyBtn.SetActive(false);

                    if (ResourceManager.Instance.CurrentSkin == skin.Id)
                    {
                        selected.SetActive(true);
                        useBtn.SetActive(false);
                    }
                    else
                    {
                        selected.SetActive(false);
                        useBtn.SetActive(true);
                    }
                }
                else
                {
                    cost.text = uiSkins.GetPriceById(skin.Id);
                    buyBtn.SetActive(true);

                    selected.SetActive(false);
                    useBtn.SetActive(false);
                }

                // Only skin id 10 has a "new" sticker. It shows until "Skin_10" appears in
                // UsedSkins, which UISkins.OnSelectSkin adds the first time that skin is chosen.
                if (skin.Id == 10)
                {
                    newStiker.gameObject.SetActive(!ResourceManager.Instance.UsedSkins.ContainsKey(s));
                }
            }
        }

        void LanguageManager_OnChangeLanguage(PririRix.Lang.LangManager thisLanguageManager)
        {
            // The selected and use labels are shown in upper case. The title is set only once a
            // skin is bound, since it needs the skin's name.
            selectedText.text = PririRix.Lang.LangManager.Instance.Get("Selected").ToUpper();
            useText.text = PririRix.Lang.LangManager.Instance.Get("Use").ToUpper();
            if (skin != null)
            {
                title.text = PririRix.Lang.LangManager.Instance.Get("Skin" + skin.Name);
            }
        }
    }
}
