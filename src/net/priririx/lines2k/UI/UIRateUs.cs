using Assets.Scripts.Synonia.Data;
using UnityEngine;

namespace net.priririx.lines2k.UI
{
    /// <summary>
    /// Asks for a rating. Rating opens the store page and is not offered again; later only closes.
    /// </summary>
    public class UIRateUs : UIPopup
    {
        [SerializeField] private UIController uiController;
        [SerializeField] private SocialUrl socialUrl;

        public void ClickRate()
        {
            socialUrl.OpenStoreUrl();
            ResourceManager.Instance.RateUsValue = 2;
            uiController.HideRateUsWindow();
        }

        public void ClickLater()
        {
            uiController.HideRateUsWindow();
        }
    }
}
