/*
 * Awards stars from starred grid items: the grid's remove and convert events both route to one
 * handler, which, after a delay, adds a star to the shared count and, outside the timed modes,
 * reports mission progress.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using UnityEngine;

namespace net.priririx.lines2k
{
    public class StarsManager : MonoBehaviour
    {
        const int CHANCE_GENERATION_STAR = 5;
        [SerializeField] Grid grid;
        private void OnEnable()
        {
            grid.RemoveItemEvent += Grid_RemoveItemEvent;
            grid.ConvertItemEvent += Grid_ConvertItemEvent;
        }
        private void OnDisable()
        {
            // Skips unsubscribing when the grid reference is unset or already destroyed.
            if (grid != null)
            {
                grid.RemoveItemEvent -= Grid_RemoveItemEvent;
                grid.ConvertItemEvent -= Grid_ConvertItemEvent;
            }
        }
        void TakeStar(GridItem gridItem)
        {
            // The delay ignores time scale, so the reward still arrives while the game is paused
            // or slowed.
            if (gridItem.Star)
                DOVirtual.DelayedCall(0.8f, () =>
                {
                    ResourceManager.Instance.Stars++;
                    if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
                    {
                        ResourceManager.Instance.Mission.VerificationFinishOfMission(TypeVerification.Coins, 1, null);
                    }
                }, true);
        }
        private void Grid_ConvertItemEvent(GridItem convertedGridItem)
        {
            TakeStar(convertedGridItem);
        }
        private void Grid_RemoveItemEvent(GridItem gridItem, GridItem removeToGameObject)
        {
            TakeStar(gridItem);
        }
        private void Grid_CreateItemEvent(GridItem gridItem, bool generatedOnStart)
        {
            if (!generatedOnStart)
            {
                // Range yields 0 to 99, so values 0 through 5 give a star: six chances in a
                // hundred.
                int randomStar = Random.Range(0, 100);
                if (randomStar <= CHANCE_GENERATION_STAR)
                {
                    gridItem.Star = true;
                }
            }
        }
    }
}
