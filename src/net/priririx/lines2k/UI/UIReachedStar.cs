using Assets.Scripts.Synonia.Data;
using UnityEngine;

namespace net.priririx.lines2k.UI
{
    /// <summary>
    /// Celebrates a new best tile of 512 or more, shown as a tile of the first skin.
    /// </summary>
    public class UIReachedStar : UIPopup
    {
        [SerializeField] private UIController uiController;
        [SerializeField] private GameSkins skins;
        [SerializeField] private UIGridItem gridItem;

        private bool isRewarded;

        public void UpdateValues(int bestCellNum, bool isRewarded)
        {
            this.isRewarded = isRewarded;
            gridItem.UpdateValues(skins.Skins[0], bestCellNum);
        }

        public void ClickContinue()
        {
            uiController.AnimHideReachedStarPopup();
        }
    }
}
