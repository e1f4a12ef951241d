/*
 * Shows a hint after the player has been idle. While the game is in the Game state and the grid
 * object is active, an idle timer adds up frame time, and any left mouse button activity resets
 * it. When the timer reaches _timeToHelp, the grid is scanned for two adjacent items with the same
 * Number. Each item of that pair gets a short scale pulse, the second one half a second after the
 * first. The pair is kept in movementGridItems, which is cleared before each scan.
 */
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    public class HelpSystem : MonoBehaviour
    {
        [SerializeField]
        private GameManager gameManager;
        [SerializeField]
        private Grid.Grid grid;        

        /// <summary>
        /// _deltaTimeToHelp is the idle time in seconds. It is reset to zero on enable and on
        /// disable, so time does not carry over between activations.
        /// </summary>
        [SerializeField]
        private float _timeToHelp;
        [SerializeField]
        private float _deltaTimeToHelp;

        private List<GridItem> movementGridItems = new List<GridItem>();

        private void OnEnable()
        {
            _deltaTimeToHelp = 0;
        }

        private void OnDisable()
        {
            _deltaTimeToHelp = 0;
        }

        /// <summary>
        /// The reset comes before the check, so a frame with mouse input never triggers help.
        /// Outside the Game state, or with the grid inactive, the timer is frozen rather than
        /// reset.
        /// </summary>
        private void Update()
        {
            if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) 
                || Input.GetMouseButtonUp(0))
            {
                _deltaTimeToHelp = 0;
            }
            if (gameManager.GetGameState() == GameState.Game &&
                grid.gameObject.activeSelf)
            {
                // The check runs before the increment, so help fires on the first frame after the
                // timer has passed _timeToHelp. For example, with _timeToHelp 5 the hint appears
                // about 5 s plus one frame after the last click.
                if (_deltaTimeToHelp >= _timeToHelp)
                {
                    _deltaTimeToHelp = 0;
                    Help();
                }
                _deltaTimeToHelp += Time.deltaTime;
            }
        }

        private void Help()
        {
            GenerateMovementGameObjects();
            AnimationForMovmentGameObjects();
        }

        /// <summary>
        /// The scan goes row index i, then column j. At each cell it tests the neighbour at j+1
        /// first, then the one at i+1. The first equal pair is stored and the scan ends. A null
        /// cell or null neighbour also ends the scan, and if no pair is found the list stays empty.
        /// For example, a 2x2 grid of 2,4 / 4,2 matches nothing, while 2,2 / 4,8 picks cells (0,0)
        /// and (0,1).
        /// </summary>
        private void GenerateMovementGameObjects()
        {
            movementGridItems.Clear();
            if(grid.GridItems == null)
            {
                return;
            }

            for (int i = 0; i < grid.GridItems.GetLength(0); i++)
            {
                for (int j = 0; j < grid.GridItems.GetLength(1); j++)
                {
                    // The bound j <= length-2 keeps j+1 inside the array in the last column; i <=
                    // length-2 does the same for i+1 below.
                    if (j <= grid.GridItems.GetLength(1) - 2)
                    {
                        if (grid.GridItems[i, j] == null)
                        {
                            return;
                        }

                        if (grid.GridItems[i, j + 1] == null)
                        {
                            return;
                        }                        

                        if (grid.GridItems[i, j].Number == grid.GridItems[i, j + 1].Number)
                        {
                            movementGridItems.Add(grid.GridItems[i, j]);
                            movementGridItems.Add(grid.GridItems[i, j + 1]);

                            return;
                        }
                    }

                    if (i <= grid.GridItems.GetLength(0) - 2)
                    {
                        if (grid.GridItems[i, j] == null)
                        {
                            return;
                        }

                        if (grid.GridItems[i + 1, j] == null)
                        {
                            return;
                        }

                        if (grid.GridItems[i, j].Number == grid.GridItems[i + 1, j].Number)
                        {
                            movementGridItems.Add(grid.GridItems[i, j]);
                            movementGridItems.Add(grid.GridItems[i + 1, j]);

                            return;
                        }
                    }
                }
            }
        }

        private void AnimationForMovmentGameObjects()
        {
            // The delay is 0.5 s times the list index, so the two items of a pair start pulsing at
            // 0 s and 0.5 s.
            for (int i = 0; i < movementGridItems.Count; i++)
            {
                StartCoroutine(AnimationForMovmentGameObjectAfterDelay(movementGridItems[i].gameObject, 0.5f * i));
            }
        }

        public IEnumerator AnimationForMovmentGameObjectAfterDelay(GameObject movmentGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);

            ZoomPlusAnimation(movmentGameObject.transform, 1.2f);
        }

        /// <summary>
        /// Scales up to the given factor over 0.3 s, then back to 1 over 0.3 s. The return to 1
        /// assumes the item's resting scale is 1.
        /// </summary>
        private void ZoomPlusAnimation(Transform objectTransform, float scale)
        {
            DOTween.Sequence().Append(objectTransform.DOScale(scale, 0.3f))
                .Append(objectTransform.DOScale(1, 0.3f));
        } 
    }
}
