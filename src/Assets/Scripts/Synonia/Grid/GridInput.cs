/*
 * Tracks the chain of grid tiles a player drags through, draws the lines that join them, and
 * resolves the chain when the drag ends. TakeItem appends tiles and draws a pooled segment from
 * the previous tile. PlaceAllItemsTo trims the chain back to a tile or closes a loop, while Update
 * keeps a rubber-band line to the cursor, previews the merge result and calls PlaceAllItems on
 * release. PlaceAllItems hands the chain to GridMatch.CheckMatch, gated by game mode, then clears
 * the list, the lines and the drag flags. A shared _blockInput flag, raised and later lowered by
 * delayed DOTween calls, makes TakeItem ignore input, and events announce each step to listeners.
 */
using System.Collections.Generic;
using net.priririx.lines2k;
using net.priririx.lines2k.data.skins;
using UnityEngine;
using Assets.Scripts.Synonia.Data;
using DG.Tweening;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridInput : MonoBehaviour, IGridInputEvents
    {
        [SerializeField]
        private GameObject _linesGroupGameObject;
        [SerializeField]
        private GameObject _gridHelperGameObject;
        [SerializeField]
        private Vector3 _lineRenderPadding;
        [SerializeField]
        private GameObject _gridLineGameObject;
        /// <summary>
        /// Latest merge preview: the largest power-of-two multiple of the first tile's Number that
        /// does not exceed the chain total. Update and PlaceAllItems write it, and NextNumber
        /// exposes it.
        /// </summary>
        [SerializeField]
        private int _nextNumber;
        [SerializeField]
        private GameObject _scoreSystemGameObject;
        [SerializeField]
        private GameObject _dialogsPanelGameObject;
        /// <summary>
        /// Ordered chain of tiles taken in the current drag, with index 0 as the start tile and the
        /// last element as the newest one. Other methods read it by position, so its order must
        /// follow the drag path.
        /// </summary>
        [SerializeField()]
        private List<GridItem> takenGridItemsList = new List<GridItem>();
        /// <summary>
        /// If set, PlaceAllItems blocks input for _blockWhenConvertDelta seconds of unscaled time
        /// after it resolves a chain.
        /// </summary>
        [SerializeField]
        private bool _blockWhenConvert;
        [SerializeField]
        private float _blockWhenConvertDelta;

        /// <summary>
        /// While true, TakeItem does nothing; it is cleared only by the delayed callbacks started
        /// in BlockInputTo and PlaceAllItems.
        /// </summary>
        private bool _blockInput;
        /// <summary>
        /// Enables the helper object that follows the end of the chain and shows the preview
        /// number.
        /// </summary>
        [SerializeField]
        private bool _gridHelper;
        [SerializeField]
        private GridMatch gridMatch;
        /// <summary>
        /// Tile at the end of the chain when Update last handled a change; the new end is compared
        /// against it to decide whether the helper tweens, and PlaceAllItems resets it.
        /// </summary>
        private GridItem lastTakenGridItem;
         
        /// <summary>
        /// Chain length seen on the previous Update; a difference from the current length triggers
        /// the preview and part of the release check.
        /// </summary>
        private int _lastTakenItemsCount;

        private SoundManager _soundManager;
        private GameSkins _gameSkins;
        private GameManager gameManager;


        public int NextNumber
        {
            get { return _nextNumber; }
        }

        // Use this for initialization
        private void Start()
        {
            // These lookups must run before any take or place, since TakeItem, PlaceItem and
            // PlaceAllItems dereference the results directly.
            _soundManager = FindObjectOfType<SoundManager>();
            _gameSkins = FindObjectOfType<GameSkins>();
            gameManager = FindObjectOfType<GameManager>();
        }

        /// <summary>
        /// Блокирует ввод игроку на определенное время в зависимости от скорости падения шарика.
        /// </summary>
        /// <param name="maximumYDelta">Максимальный Y кубика которые в игре</param>
        public void BlockInputTo(int maximumYDelta)
        {
            Debug.Log("Input block to: " + 0.2f * maximumYDelta+ " second");
            _blockInput = true;
            // The delay is 0.2 seconds per unit, so a delta of 3 unblocks after 0.6 seconds;
            // ignoreTimeScale keeps the timer running even when the time scale is slowed or set to
            // zero.
            DOVirtual.DelayedCall((0.2f * maximumYDelta), (() =>
            {
                _blockInput = false;
            }),ignoreTimeScale:true);
        }

        

        /// <summary>
        ///  Возвращает текущее кол-во взятых items
        /// </summary>
        /// <returns></returns>
        public int TakenItemsSize()
        {
            return takenGridItemsList.Count;
        }

        /// <summary>
        /// Возвращает последний взятый Item, если таковых нет то null.
        /// </summary>
        /// <returns></returns>
        public GridItem LastTakenItemOrNull()
        {
            if (takenGridItemsList.Count >= 1)
            {
                return takenGridItemsList[takenGridItemsList.Count -1];
            }
            return null;
        }
        /// <summary>
        /// Возвращает первый взятый Item, если нет то Null.
        /// </summary>
        /// <returns></returns> 
        public GridItem FirstTakenGameObject()
        {
            if (takenGridItemsList.Count != 0)
            {
                return takenGridItemsList[0];
            }
            return null;
        }
        /// <summary>
        ///  Возвращает список взятых кубиков
        /// </summary>
        /// <returns></returns>
        public List<GridItem> GetTakenGameObjects()
        {
            // Returns the live list rather than a copy, so a caller that modifies it changes the
            // chain itself.
            return takenGridItemsList;
        }

        public bool IsBlockInput()
        {
            return _blockInput;
        }

        /// <summary>
        /// Возвращает предпоследний взятый item или null если таковых нет.
        /// </summary>
        /// <returns></returns>
        public GameObject PenultimateTakenItemOrNull()
        {
            if (takenGridItemsList.Count >= 2)
            {
                return takenGridItemsList[takenGridItemsList.Count - 2].gameObject;
            }
            return null;
        }


       
        /// <summary>
        /// Handles a drag back onto a tile that is already in the chain.
        /// </summary>
        public void PlaceAllItemsTo(GridItem gridItem)
        {
            int gridItemsIndex = takenGridItemsList.IndexOf(gridItem);
            int takenGridItemCount = takenGridItemsList.Count;

            // A chain of four or more that returns to its first tile can form a loop. If the last
            // tile is orthogonally adjacent to the first (a difference of at most 1 on one axis
            // and 0 on the other), the whole chain is resolved with last set to false, so the
            // match uses index 0.
            if (takenGridItemCount >= 4 && gridItemsIndex == 0)
            {
                GridItem tempItem = takenGridItemsList[takenGridItemsList.Count-1];

                if ((Mathf.Abs(tempItem.GridPositionIntVector2.x - gridItem.GridPositionIntVector2.x) <= 1 && Mathf.Abs(tempItem.GridPositionIntVector2.y - gridItem.GridPositionIntVector2.y) == 0) ||
                    (Mathf.Abs(tempItem.GridPositionIntVector2.x - gridItem.GridPositionIntVector2.x) == 0 && Mathf.Abs(tempItem.GridPositionIntVector2.y - gridItem.GridPositionIntVector2.y) <= 1))
                {
                    PlaceAllItems(false);
                    return;
                }
            }

            // Otherwise every tile after gridItem is released from the end backwards, so RemoveAt
            // always takes the last element; for a chain of 5 and index 2, this removes indexes 4
            // and then 3. If gridItem is not in the list, IndexOf gives -1 and every tile is
            // released.
            for (int i = takenGridItemCount - 1; i > gridItemsIndex; i--)
            {
                PlaceItem(takenGridItemsList[i], true);
                takenGridItemsList.RemoveAt(i);
            }

            // All pooled segments are despawned and redrawn from the shortened list, because
            // segments are not tied to particular tiles.
            ClearGridLinesGroup();
            GenerateGridLines();
        }



        /// <summary>
        /// Взять item.
        /// </summary>
        /// <param name="gridItem"></param>
        public void TakeItem(GridItem gridItem)
        {   
            ///Проверка если ввод блокирован.
            if (_blockInput == false)
            {
                // LastTakenItemOrNull is tested through Unity's object-to-bool conversion; an
                // empty chain means this tile starts a new drag and fires startTakeItem.
                if (!LastTakenItemOrNull())
                {
                    OnStartTakeItem(gridItem);
                }
                /// Если в нем уже есть обьекты то этот блок создает линию.
                if (LastTakenItemOrNull())
                {
                    // On the first take the list is still empty at this point, so no segment is
                    // drawn; each later take connects the previous end to the new tile.
                    GenerateLine(LastTakenItemOrNull(), gridItem);
                }
                /// Добаляет в список обьектов.
                takenGridItemsList.Add(gridItem);

                ///Вызывает событие о взятом элементе.
                OnTakeItem(gridItem, takenGridItemsList.Count);

                // The sound receives the new chain length, which is 1 for the first tile.
                _soundManager.PlayTakeItemSound(takenGridItemsList.Count);

                /// Окрашивает линию.
                _linesGroupGameObject.GetComponent<LineRenderer>().material = gridItem.MainRenderer.material;

                // The cursor line takes the tile's material and the main color of the current
                // skin's template for the tile's Number.
                Color currentTemplateItemColor =_gameSkins.CurrentSkin.GetTemplateItem(
                    gridItem.GetComponent<GridItem>().Number).MainColor;
                
                _linesGroupGameObject.GetComponent<LineRenderer>().SetColors(currentTemplateItemColor, currentTemplateItemColor);


            }
        }
        /// <summary>
        /// Устанавливает предмет.
        /// </summary>
        /// <param name="gridItem"></param>
        public void PlaceItem(GridItem gridItem, bool withEvent)
        {
            // Clears the tile's drag flag. With withEvent, the sound and the placeItem event
            // receive Count - 1, which is the tile's own index when, as in PlaceAllItemsTo, the
            // tile is still the last element of the list.
            gridItem.Drag = false;
            if (withEvent)
            {
                _soundManager.PlayTakeItemSound(takenGridItemsList.Count - 1);
                OnPlaceItem(gridItem, takenGridItemsList.Count-1);
                
            }
        }
        private void GenerateGridLines()
        {
            // Draws one segment per adjacent pair, so a chain of n tiles gets n - 1 segments and a
            // chain of fewer than two gets none.
            if (takenGridItemsList.Count >= 2)
            {
                for (int i = 1; i < takenGridItemsList.Count; i++)
                {
                    GenerateLine(takenGridItemsList[i - 1],takenGridItemsList[i]);
                }
            }
        }
        /// <summary>
        /// Создает линию в соответствии с двумя данными соседнией позицией клеточек..
        /// </summary>
        /// <param name="firstGridItem"></param>
        /// <param name="secondGridItem"></param>
        private void GenerateLine(GridItem firstGridItem, GridItem secondGridItem)
        {
            if (!firstGridItem || !secondGridItem)
            {
                Debug.LogWarning("One of parameters in null");
                return;
            }
            // Segments come from the TrashMan pool and are parented under the lines group so that
            // ClearGridLinesGroup can find and despawn them.
            GameObject gridLine = TrashMan.spawn(_gridLineGameObject,Vector3.zero,Quaternion.identity);
            gridLine.transform.SetParent(_linesGroupGameObject.transform);
            gridLine.GetComponent<LineRenderer>().SetVertexCount(2);
            gridLine.GetComponent<LineRenderer>().SetPosition(0,firstGridItem.transform.position);
            gridLine.GetComponent<LineRenderer>().SetPosition(1,secondGridItem.transform.position);
            // Both ends of a segment use the material and color of the first tile's MainRenderer.
            gridLine.GetComponent<LineRenderer>().material = firstGridItem.MainRenderer.material;
            gridLine.GetComponent<LineRenderer>().SetColors(firstGridItem.MainRenderer.color, firstGridItem.MainRenderer.color);
        }

        /// <summary>
        /// Walks the whole GridItems array and releases each non-null tile still flagged as
        /// dragged, with no sound or events; PlaceAllItems calls it after clearing the chain.
        /// </summary>
        public void UnDraggAllItems()
        {
            for (int i = 0; i < this.GetComponent<Grid>().GridItems.GetLength(0); i++)
            {
                for (int j = 0; j < this.GetComponent<Grid>().GridItems.GetLength(1); j++)
                {
                    if (this.GetComponent<Grid>().GridItems[i, j] != null &&
                        this.GetComponent<Grid>().GridItems[i, j].GetComponent<GridItem>().Drag)
                    {
                        PlaceItem(this.GetComponent<Grid>().GridItems[i, j], false);
                    }
                }
            }
        }

        private void Update()
        {
            if (takenGridItemsList.Count == 0)
            {
                // The lines group's own LineRenderer is the rubber-band line from the end of the
                // chain to the cursor; it is hidden while no tile is taken.
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(0);
            }
            /// С каждым изменением положения курсора мыши меняет положение курсора от которого идет линия если эта линия есть.
            if (takenGridItemsList.Count != 0)
            {
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(2);
                Vector3 lastItemPosition = takenGridItemsList[takenGridItemsList.Count - 1].transform.position;
                // Both points take _lineRenderPadding.z as their depth, so the line sits at one
                // fixed z whatever the depth of the tile or the cursor conversion.
                lastItemPosition.z = _lineRenderPadding.z;
                _linesGroupGameObject.GetComponent<LineRenderer>().SetPosition(0,lastItemPosition);
                // The cursor is converted to world space every frame, so the line's free end
                // follows the pointer while dragging.
                Vector3 inputPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                inputPosition.z = _lineRenderPadding.z;
                _linesGroupGameObject.GetComponent<LineRenderer>().SetPosition(1, inputPosition);
            }
            else
            {
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(0);
            }
            ///Проверка на отпускание клавиши мыши.
            if (Input.GetMouseButtonUp(0) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home) ||
                (_lastTakenItemsCount != takenGridItemsList.Count && takenGridItemsList.Count == 0))
            {
                PlaceAllItems(true);
            }
            ///Отображает новый цифирный шарик.
            if (takenGridItemsList.Count != 0)
            {
                // Runs only when the chain length changed since the last frame, so the preview,
                // its event and the helper tween fire once per change rather than every Update.
                if (_lastTakenItemsCount != takenGridItemsList.Count)
                {
                    // For the preview, count is the first tile's Number times the chain length,
                    // and x doubles from that Number until it exceeds count, so x / 2 is the
                    // largest power-of-two multiple of Number not above count. For Number 2 and
                    // three tiles, count is 6, x goes 2, 4, 8, and the preview is 4.
                    GridItem gridItem = takenGridItemsList[0];

                    int count = gridItem.Number;
                    for (int i = 0; i < takenGridItemsList.Count-1; i++)
                    {
                        count += gridItem.Number;
                    }
                    int x = gridItem.Number; 
                    while (x <= count)
                    {
                        x *= 2;
                    }

                    _nextNumber = (x / 2);
                    // Passes the preview, the chain length, x / Number (4 in the example above),
                    // the doubled value x (8 there) and the first tile's letter.
                    OnChangeNextItem((x / 2), takenGridItemsList.Count, (x / gridItem.Number), x, gridItem.Letter);

                    
                        if (_gridHelper)
                        {
                            // With a single tile the helper snaps onto it; later changes tween it
                            // to the new end over 0.2 seconds, and a number is shown only for
                            // chains of two or more.
                            if (takenGridItemsList.Count == 1)
                            {
                                _gridHelperGameObject.transform.position = takenGridItemsList[takenGridItemsList.Count - 1].transform.position;
                            }
                            if (takenGridItemsList[takenGridItemsList.Count - 1] != lastTakenGridItem)
                            {
                                _gridHelperGameObject.transform.DOMove(takenGridItemsList[takenGridItemsList.Count - 1].transform.position, 0.2f);
                            }
                            if (takenGridItemsList.Count != 1)
                            {
                                _gridHelperGameObject.GetComponent<GridItemHelper>().SetNextItem(x / 2);
                            }
                            else
                            {
                                _gridHelperGameObject.GetComponent<GridItemHelper>().SetNextItem(0);
                            }
                        }
                    // Recording the length and the end tile here is what limits this block to one
                    // run per change.
                    _lastTakenItemsCount = takenGridItemsList.Count;
                    lastTakenGridItem = takenGridItemsList[takenGridItemsList.Count - 1];
                }
            }
            else
            {
                
                // Resetting to zero lets the next first take register as a change.
                _lastTakenItemsCount = 0;
            }
        }

        private void Convert()
        {
            
        }

        /// <summary>
        /// Устанавливает все предметы в выбраной последовательности.
        /// </summary>
        /// <param name="last"></param>
        public void PlaceAllItems(bool last)
        {
            // On an empty chain there is nothing to resolve, and no end event is raised.
            if (takenGridItemsList.Count != 0)
            {
                if (_gridHelper)
                {
                    _gridHelperGameObject.GetComponent<GridItemHelper>().SetNextItem(0);
                }
                lastTakenGridItem = null;
                if (_blockWhenConvert)
                {
                    // Input stays blocked for _blockWhenConvertDelta seconds; the third argument
                    // is ignoreTimeScale, so the delay runs in unscaled time.
                    _blockInput = true;
                    DOVirtual.DelayedCall(_blockWhenConvertDelta, (() =>
                    {
                        _blockInput = false;
                    }), true);
                }   
                // A single-tile chain skips matching and is only released below.
                if (takenGridItemsList.Count >= 2)
                {
                    _soundManager.PlaySound("LineDone");
                    int lastTakenItemIndex = 0;
                    /// Проверка если last параметр получен
                    if (last)
                    {
                       // last selects the tile index passed to CheckMatch: the end of the chain on
                       // a normal release, or index 0 when PlaceAllItemsTo closes a loop.
                       lastTakenItemIndex = takenGridItemsList.Count - 1;
                    }
                    // Same preview computation as in Update, repeated here so that NextNumber is
                    // current at the moment the chain is resolved, even if Update has not run
                    // since the last change.
                    int count = takenGridItemsList[0].Number;
                    /// Ищет нужное значение по которому можно будет проверить сколько кубиков на линии или в выбраном кубике.
                    for (int i = 0; i < takenGridItemsList.Count-1; i++)
                    {
                        count += takenGridItemsList[0].Number;
                    }
                    int x = takenGridItemsList[0].Number;
                    while (x <= count)
                    {
                        x *= 2;
                    }
                    _nextNumber = (x / 2);
                    // The tutorial always checks. Move modes check only while moves remain, and
                    // timed modes only while the countdown is above zero; otherwise the game ends
                    // instead. Any other mode always checks.
                    if (gameManager.GetGameState() == GameState.Tutorial )
                    {
                        gridMatch.CheckMatch(takenGridItemsList, NextNumber, lastTakenItemIndex);
                    }
                    else if (ResourceManager.Instance.CurrentGameMode == GameMode.moves30 || ResourceManager.Instance.CurrentGameMode == GameMode.moves60)
                    {
                        if (ResourceManager.Instance.CountMoves > 0)
                        {
                            gridMatch.CheckMatch(takenGridItemsList, NextNumber, lastTakenItemIndex);
                        }
                        else
                        {
                            gameManager.GameOver();
                        }
                    }
                    else if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120)
                    {
                        if (ResourceManager.Instance.CountdownModeTimer > 0)
                        {
                            gridMatch.CheckMatch(takenGridItemsList, NextNumber, lastTakenItemIndex);
                        }
                        else
                        {
                            gameManager.GameOver();
                        }
                    }
                    else
                    {
                        gridMatch.CheckMatch(takenGridItemsList, NextNumber, lastTakenItemIndex);
                    }
                }
                // The last taken tile is kept before the list is cleared, for endTakeItem listeners.
                var lastTakenItem = LastTakenItemOrNull();
                // After the list is cleared, the grid-wide drag flags, the pooled segments and the
                // cursor line are reset, so endTakeItem listeners see an empty chain.
                takenGridItemsList.Clear();
                UnDraggAllItems();
                ClearGridLinesGroup();
                _linesGroupGameObject.GetComponent<LineRenderer>().SetVertexCount(0);
                OnEndTakeItem(lastTakenItem);
            }
        }

        private void BlockInputAfterConvert()
        {
            // Finds the highest row y among the taken tiles and blocks for 5 - y + 1 units through
            // BlockInputTo; a highest y of 2 gives 4 units, or 0.8 seconds.
            int max = 0;
            foreach (GridItem item in takenGridItemsList)
            {
                if (max < item.GetComponent<GridItem>().GridPositionIntVector2.y)
                {
                    max = item.GetComponent<GridItem>().GridPositionIntVector2.y;
                }
            }
            max = 5 - max;
            BlockInputTo(max + 1);
        }

        /// <summary>
        /// Очищает группу объектов линий.
        /// </summary>
        private void ClearGridLinesGroup()
        {
            int childCount = _linesGroupGameObject.transform.childCount;
            for (int i = childCount-1; i >= 0; i--)
            {
                TrashMan.despawn(_linesGroupGameObject.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Модифицирует выбраный GridItem до следующего Grid Item.
        /// </summary>
        /// <param name="item"></param>
        public void X2PowerUp(GridItem item)
        {
            // Doubles the tile's Number and sets its letter to '-' before GridMatch processes the
            // converted tile.
            item.ConvertToNext(item.Number * 2);
            item.Letter = '-';
            this.GetComponent<GridMatch>().PowerUpConvertToNext(item);
            ResourceManager.Instance.X2PowerUp.IsUse = false;
            // Stars are deducted after Apply and before UpCost, so the charge uses the price
            // before the increase; each of the three power-up costs rises after this use.
            ResourceManager.Instance.X2PowerUp.Apply();
            ResourceManager.Instance.Stars -= ResourceManager.Instance.X2PowerUp.Cost;
            ResourceManager.Instance.HammerPowerUp.UpCost();
            ResourceManager.Instance.X2PowerUp.UpCost();
            ResourceManager.Instance.ShufflePowerUp.UpCost();
            // Timed modes skip the mission booster check; the second argument identifies the
            // booster, 0 for x2, 1 for hammer and 2 for shuffle.
            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(TypeVerification.Booster, 0, null);
            }
            GameAnalytics.Instance.TrackPowerUpUse("x2");
        }

        /// <summary>
        /// Удаляет предмет выбраный.
        /// </summary>
        /// <param name="item"></param>
        public void HammerPowerUp(GridItem item)
        {
            // Here the stars are deducted before Apply, and then all three power-up costs rise, as
            // with x2.
            this.GetComponent<GridMatch>().PowerUpRemoveItem(item);
            ResourceManager.Instance.HammerPowerUp.IsUse = false;
            ResourceManager.Instance.Stars -=  ResourceManager.Instance.HammerPowerUp.Cost;
            ResourceManager.Instance.HammerPowerUp.Apply();
            ResourceManager.Instance.HammerPowerUp.UpCost();
            ResourceManager.Instance.X2PowerUp.UpCost();
            ResourceManager.Instance.ShufflePowerUp.UpCost();
            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(TypeVerification.Booster, 1, null);
            }
            GameAnalytics.Instance.TrackPowerUpUse("hammer");
        }

        /// <summary>
        /// Перемешивает все предметы на поле.
        /// </summary>
        public void ShufflePowerUp()
        {
            // Shuffles the grid first, then charges the current shuffle cost.
            this.GetComponent<Grid>().ShuffleElements();
            ResourceManager.Instance.Stars -= ResourceManager.Instance.ShufflePowerUp.Cost;
            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                ResourceManager.Instance.Mission.VerificationFinishOfMission(TypeVerification.Booster, 2, null);
            }
        }

        #region EventInvokes

        protected virtual void OnTakeItem(GridItem takenGridItem, int count)
        {
            // Copying the delegate to a local before the null check means a subscriber removed
            // between the check and the call cannot cause a null reference; the other invokers
            // below follow the same pattern.
            var handler = takeItem;
            if (handler != null) handler(takenGridItem, count);
        }

        protected virtual void OnPlaceItem(GridItem gridItem, int count)
        {
            var handler = placeItem;
            if (handler != null) handler(gridItem, count);
        }

        protected virtual void OnChangeNextItem(int currentNumber, int currentNumberCount, int maxCurrentNumber,
            int nextitemNumber, char letter)
        {
            var handler = ChangeNextItemEvent;
            if (handler != null) handler(currentNumber, currentNumberCount, maxCurrentNumber, nextitemNumber, letter);
        }

        protected virtual void OnStartTakeItem(GridItem gridItem)
        {
            var handler = startTakeItem;
            if (handler != null) handler(gridItem);
        }

        protected virtual void OnEndTakeItem(GridItem gridItem)
        {
            var handler = endTakeItem;
            if (handler != null) handler(gridItem);
        }

        #endregion

        #region Delegates

        public delegate void OnTakeItemEvent(GridItem gridItem, int count);

        public delegate void OnPlaceItemEvent(GridItem gridItem, int count);

        public delegate void OnChangeNextItemEvent(int currentNumber, int currentNumberCount, int maxCurrentNumber,
            int nextitemNumber, char letter);

        public delegate void OnStartTakingItems(GridItem gridItem);

        public delegate void OnEndTakingItems(GridItem gridItem);

        #endregion

        #region Listeners

        public event OnStartTakingItems startTakeItem;

        public event OnEndTakingItems endTakeItem;

        public event OnTakeItemEvent takeItem;

        public event OnPlaceItemEvent placeItem;

        public event OnChangeNextItemEvent ChangeNextItemEvent;

        #endregion
    }
}
