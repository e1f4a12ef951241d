using Assets.Scripts.Synonia;
using UnityEngine;

namespace net.priririx.lines2k.UI
{
    /// <summary>
    /// Offers one revive for a video when the board has no moves; its revive button calls
    /// UIController.ReviveGame, closing it goes on to the no-more-moves popup.
    /// </summary>
    public class UIRevive : UIPopup
    {
        [SerializeField] private GameManager gameManager;

        public void OnCloseButtonClicked()
        {
            gameManager.SetGameState(GameState.NoMoreMoves);
        }
    }
}
