/*
 * Lets the player pick a game mode from a set of cells. Each cell that is not marked as coming
 * soon shows its mode's best cell number when BestCellNums holds more than zero for it, and a tap
 * forwards the cell to UIGameModes. Inside the interstitial callback, UIGameModes stores the mode,
 * clears the hammer and x2 power-up flags, restarts the game and may queue the gift or missions
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using Assets.Scripts.Synonia.Advertisement;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Utils;
using PririRix.Lang;
using DG.Tweening;

namespace net.priririx.lines2k.UI
{
    public class UIGameModeCell : MonoBehaviour
    {
        [SerializeField] private GameSkins gameSkins;
        [SerializeField] private UIGameModes uiGameModes;
        [SerializeField] private GameObject bestCellPanel;
        [SerializeField] private Transform rootNumber;
        [SerializeField] private GameMode mode;
        [SerializeField] private bool isComingSoon;

        private UIGridItem bestNumItem;
        private ResourceManager rm;

        public GameMode Mode { get { return mode; }}
        private void Awake()
        {
            rm = ResourceManager.Instance;
        }

        private void OnEnable()
        {
            if (!isComingSoon)
            {
                // The previous number item is destroyed on every enable, so at most one sits under
                // rootNumber. The best value is looked up by the mode's enum name.
                if (bestNumItem != null) Destroy(bestNumItem.gameObject);
                if (rm.BestCellNums[mode.ToString()] > 0)
                {
                    bestCellPanel.SetActive(true);
                    // The number is drawn with the first skin in gameSkins.
                    var skin = gameSkins.Skins[0];
                    bestNumItem = Instantiate(skin.UIItemPrefab);
                    bestNumItem.transform.SetParent(rootNumber, false);
                    bestNumItem.UpdateValues(skin, rm.BestCellNums[mode.ToString()]);
                }
                else
                {
                    bestCellPanel.SetActive(false);
                }
            }
        }

        public void Select()
        {
            uiGameModes.SelectGameMode(this);
        }
    }

    public class UIGameModes : UIWindow
    {
        [SerializeField] private GameManager game;

        public void SelectGameMode(UIGameModeCell cell)
        {
            // Every change happens in the interstitial's completion callback, so nothing switches
            // until that callback runs.
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                ResourceManager.Instance.CurrentGameMode = cell.Mode;
                ResourceManager.Instance.HammerPowerUp.IsUse = false;
                ResourceManager.Instance.X2PowerUp.IsUse = false;
                game.Restart();

                // The timed modes sec60 and sec120 get no follow-up screen. For other modes the
                // gift takes priority over missions, and the chosen state is set 0.7 seconds after
                // the restart.
                if (cell.Mode != GameMode.sec60 && cell.Mode != GameMode.sec120)
                {
                    if (ResourceManager.Instance.Gift.IsAvailable)
                    {
                        DOVirtual.DelayedCall(0.7f, () => { game.SetGameState(GameState.Gift); });
                    }
                    else if (ResourceManager.Instance.Mission.IsAvailable)
                    {
                        DOVirtual.DelayedCall(0.7f, () => { game.SetGameState(GameState.Missions); });
                    }
                }
            });
        }
    }
}
