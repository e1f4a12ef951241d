/*
 * Provides a hidden developer panel. Ten taps on a trigger open it, and its buttons reset the
 * gift, set grid spawn rates to 1, double the dots, request a new daily word, and mark ads and
 * shop skins as unlocked. The tap counter is reset whenever the panel opens or closes.
 */
using UnityEngine;
using Assets.Scripts.Synonia.Grid;
using Assets.Scripts.Synonia.Utils;

namespace net.priririx.lines2k
{
    public class UIDeveloperPanel : MonoBehaviour
    {
        [SerializeField] private RectTransform developerPanel;
        [SerializeField] private Assets.Scripts.Synonia.Grid.Grid grid;

        /// <summary>
        /// Taps since the panel last opened or closed; reaching 10 opens it.
        /// </summary>
        private int countClickOpenDeveloperPanel;

        public void ClickForOpenDeveloperPanel()
        {
            countClickOpenDeveloperPanel++;

            if(countClickOpenDeveloperPanel >= 10)
            {
                countClickOpenDeveloperPanel = 0;
                developerPanel.gameObject.SetActive(true);
            }
        }

        public void ClickHideDeveloperPanel()
        {
            countClickOpenDeveloperPanel = 0;
            developerPanel.gameObject.SetActive(false);
        }

        public void ClickResetGift()
        {
            ResourceManager.Instance.Gift.Reset();
        }

        public void ClickRaiseSpawnLetters()
        {
            // Sets the letter spawn rate to 1; ClickRaiseSpawnCoins does the same for
            // SpawnRateStars.
            grid.SpawnRateLetters = 1;
        }

        public void ClickGenerateNewWord()
        {
            // Makes the same request as the daily-quest unlock after a completed rewarded video,
            // without showing one.
            ResourceManager.Instance.DailyQuest.GenerateNewWord(DailyQuestManager.GenerateType.RV);
        }

        public void ClickRaiseSpawnCoins()
        {
            grid.SpawnRateStars = 1;
        }

        public void ClickDoublesDots()
        {
            grid.DoublesDots();
        }

        public void UnlockAllPurchases()
        {
            // Sets each key from Skin_3 through Skin_8 to "1", adding it when it is absent and
            // overwriting it otherwise. The result is the same whether or not the key already
            // existed, and other skin keys are left untouched.
            ResourceManager.Instance.IsNoAds = true;
            
            if (ResourceManager.Instance.ShopSkinValues.ContainsKey("Skin_3"))
                ResourceManager.Instance.ShopSkinValues["Skin_3"] = "1";
            else
                ResourceManager.Instance.ShopSkinValues.Add("Skin_3", "1");

            if (ResourceManager.Instance.ShopSkinValues.ContainsKey("Skin_4"))
                ResourceManager.Instance.ShopSkinValues["Skin_4"] = "1";
            else
                ResourceManager.Instance.ShopSkinValues.Add("Skin_4", "1");

            if (ResourceManager.Instance.ShopSkinValues.ContainsKey("Skin_5"))
                ResourceManager.Instance.ShopSkinValues["Skin_5"] = "1";
            else
                ResourceManager.Instance.ShopSkinValues.Add("Skin_5", "1");

            if (ResourceManager.Instance.ShopSkinValues.ContainsKey("Skin_6"))
                ResourceManager.Instance.ShopSkinValues["Skin_6"] = "1";
            else
                ResourceManager.Instance.ShopSkinValues.Add("Skin_6", "1");

            if (ResourceManager.Instance.ShopSkinValues.ContainsKey("Skin_7"))
                ResourceManager.Instance.ShopSkinValues["Skin_7"] = "1";
            else
                ResourceManager.Instance.ShopSkinValues.Add("Skin_7", "1");

            if (ResourceManager.Instance.ShopSkinValues.ContainsKey("Skin_8"))
                ResourceManager.Instance.ShopSkinValues["Skin_8"] = "1";
            else
                ResourceManager.Instance.ShopSkinValues.Add("Skin_8", "1");
        }
    }
}
