/*
 * Resolves a finished chain from the taken items, the value they merge into and the index of the
 * item that survives. It announces the match, updates mission progress, clears letters, removes
 * every other item and converts the survivor. It then asks the grid, an IGridEvents component on
 * the same object, to settle the affected columns and finish the move. It also tracks the highest
 * value created, showing a particle burst and raising OnMatchNewMaxElem when it rises. Power-up
 * variants run the same settle and finish steps for single items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using net.priririx.lines2k;
using Assets.Scripts.Synonia.Data;


namespace Assets.Scripts.Synonia.Grid
{
    public class GridMatch : MonoBehaviour
    {
        public delegate void OnMatchItemEvent(List<GridItem> takenGridItems, int nextNumber);

        public delegate void OnMatchCompleteDelegate();

        [SerializeField] private float _matchCheckDeltaTime = 1f;
        [SerializeField] private float _itemsToMatch;
        [SerializeField] private GameObject[] boomParticles;
        [SerializeField] private SoundManager soundManager;
        
        private float _matchCheckCurrentTime;
        /// <summary>
        /// Highest value produced so far; CheckMatch only ever raises it.
        /// </summary>
        public int CurrMaxElement;

        /// <summary>
        /// Distinct column indexes touched by the last operation, passed to the grid's settle and
        /// completion calls.
        /// </summary>
        private List<int> _needToChelColumns = new List<int>();

        public void CheckMatch(List<GridItem> takenGridItems, int nextNumber, int removeItemId)
        {
            if (takenGridItems.Count == 0)
                return;
            // Chains of fewer than two items are ignored.
            if (takenGridItems.Count < 2)
                return;
            _needToChelColumns.Clear();
            var takenGridItemsCount = takenGridItems.Count;
            // removeItemId indexes takenGridItems and must be in range. Example: with three items
            // and index 2, the first two are removed and the third becomes nextNumber.
            var needPlacedItem = takenGridItems[removeItemId];

            OnMatchItem(takenGridItems, nextNumber);

            // Mission checks are skipped in the 60- and 120-second modes.
            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(TypeVerification.MatchDot, nextNumber, takenGridItems);
                ResourceManager.Instance.Mission.VerificationFinishOfMission(TypeVerification.PlayGameMode, (int)ResourceManager.Instance.CurrentGameMode, null);
            }
            // With no active mission (Id -1), reaching 128 or more starts a new one.
            if (ResourceManager.Instance.Mission.CurrentMission.Id == -1 && nextNumber >= 128)
            {
                ResourceManager.Instance.Mission.GenerateNewMission(MissionsManager.UnlockType.Linear);
            }

            // Every item, survivor included, loses its letter, and each one counts as an opened
            // letter for the daily quest. Only removed items add their column, so the survivor's
            // column is settled only if a removed item shares it.
            for (int i = takenGridItems.Count - 1; i >= 0; i--)
            {
                var item = takenGridItems[i];
                if(!item.Letter.Equals('-'))
                {
                    item.Letter = '-';
                    ResourceManager.Instance.DailyQuest.OpenLetter();
                    if(soundManager != null)
                        soundManager.PlaySound("MatchNewNumber");
                }
                if (needPlacedItem != takenGridItems[i])
                {
                    if (_needToChelColumns.Contains(item.GridPositionIntVector2.x) == false)
                        _needToChelColumns.Add(item.GridPositionIntVector2.x);
                    GetComponent<IGridEvents>().RemoveItem(takenGridItems[i], needPlacedItem);
                }
            }
            
            // Conversion happens after removal and before the grid settles the columns.
            needPlacedItem.ConvertToNext(nextNumber);
            GetComponent<IGridEvents>().CheckAllItemsInColumnsHaveGround(_needToChelColumns);
            GetComponent<IGridEvents>().ItemMatchComplete(_needToChelColumns);
            // The comparison comes before the assignment, so the burst and event fire only when
            // the merged value exceeds every earlier one.
            if (CurrMaxElement < nextNumber)
            {
                ShowBoomParticle(needPlacedItem.transform.position, needPlacedItem.MainRenderer.color);
                CurrMaxElement = nextNumber;
                if(soundManager != null)
                    soundManager.PlaySound("MatchNewNumber");
                OnMatchNewMaxElem?.Invoke(CurrMaxElement);
            }
        }

        public event OnMatchItemEvent matchItem;

        public event OnMatchCompleteDelegate OnMatchComplete;

        public event Action<int> OnMatchNewMaxElem;

        public void PowerUpRemoveItem(GridItem item)
        {
            // Removes one item and settles just its column.
            _needToChelColumns.Clear();
            _needToChelColumns.Add(item.GridPositionIntVector2.x);
            GetComponent<IGridEvents>().RemoveItem(item);
            GetComponent<IGridEvents>().CheckAllItemsInColumnsHaveGround(_needToChelColumns);
            GetComponent<IGridEvents>().ItemMatchComplete(_needToChelColumns);
        }
        public void PowerUpConvertToNext(GridItem item)
        {
            // Runs settle and completion with the columns left in _needToChelColumns by the most
            // recent call.
            GetComponent<IGridEvents>().CheckAllItemsInColumnsHaveGround(_needToChelColumns);
            GetComponent<IGridEvents>().ItemMatchComplete(_needToChelColumns);
        }

        /// <summary>
        /// Uses boomParticles as a fixed pool: the first inactive object is activated, moved,
        /// colored and played. If all are active, no burst is shown.
        /// </summary>
        public void ShowBoomParticle(Vector2 position, Color32 color)
        {
            ParticleSystem particleSystem = null;
            for (int i = 0; i < boomParticles.Length; i++)
            {
                if (!boomParticles[i].activeSelf)
                {
                    boomParticles[i].SetActive(true);
                    boomParticles[i].transform.position = position;
                    particleSystem = boomParticles[i].GetComponent<ParticleSystem>();
                    particleSystem.startColor = color;
                    particleSystem.Play();
                    break;
                }
            }
        }

        #region Publish

        protected virtual void OnMatchItem(List<GridItem> takenGridItems, int nextnumber)
        {
            // Copies the event to a local before invoking, so a handler unsubscribing between the
            // check and the call cannot cause a null invoke.
            OnMatchItemEvent handler = matchItem;
            if (handler != null) handler(takenGridItems, nextnumber);
        }

        #endregion
    }
}
