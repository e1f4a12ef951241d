/*
 * Runs a number-merging board stored as a 2D array of GridItem indexed [column, row], with row 0
 * at the bottom. Items come from the TrashMan pool. Emptied cells are closed by letting the items
 * above drop down, and columns are refilled from a spawn row above the board. Motion is not done
 * here: listeners of the fade, spawn, remove and convert events handle it. After each change the
 * board is written to a string dictionary, and up to five of these snapshots are kept, newest
 * first, for undo; the newest three are mirrored into ResourceManager.GridValues_0..2, and Load
 * rebuilds the board from them. Callers must first run GenerateStartField(size, padding) or Load,
 * which set the size and allocate the arrays. Every other method indexes those arrays.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using net.priririx.lines2k;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Random = UnityEngine.Random;
#endregion

namespace Assets.Scripts.Synonia.Grid
{
    /// <summary>
    /// Expects a GridSpawner and a GridInput on the same GameObject. When a GridTutorial is also
    /// present, columns are not refilled, snapshots are not saved, and conversions are reported to
    /// the tutorial.
    /// </summary>
    public class Grid : MonoBehaviour, IGridEvents
    {
        [SerializeField] private float _deltaTimeColumnItemAdd = 0.3f;
        
        /// <summary>
        /// Optional. GameOverAnimation does nothing when this is left unassigned.
        /// </summary>
        [SerializeField] private GameObject _gridAnimationsGameObject;

        /// <summary>
        /// Column count in x and row count in y. Position rows number y + 1, while item rows number
        /// y.
        /// </summary>
        [SerializeField] private Base.IntVector2 sizeGrid;

        /// <summary>
        /// Extra spacing per cell, added on top of the unit cell size.
        /// </summary>
        [SerializeField] private Vector2 _itemsPaddingVector2;
        /// <summary>
        /// World offset added to every cell position after centring and after the transform offset.
        /// </summary>
        [SerializeField] private Vector2 _gridPaddingVector2;

        [SerializeField] private GameObject _gridItemsGroupGameObject;

        /// <summary>
        /// When set, positions are shifted back by half of the total padding, as worked through in
        /// GenerateGridItemsPositions.
        /// </summary>
        [SerializeField] private bool moveToCenterOnStart = false;

        [SerializeField] private GridMatch gridMatch;
        
        [SerializeField] private GameManager gameManager;

        [SerializeField] private Data.GameSkins gameSkins;

        /// <summary>
        /// Has one more row than gridItems. That top row is the spawn point new items fall from.
        /// </summary>
        private Vector2[,] gridItemPositions;

        /// <summary>
        /// A null cell means an empty cell. The ground and refill passes rely on row 0 being the
        /// bottom.
        /// </summary>
        private GridItem[,] gridItems;

        [SerializeField] private bool _generateStartField;
        
        /// <summary>
        /// When set, the instance CheckGameOver always reports game over and GetCountPaths always
        /// returns 0.
        /// </summary>
        [SerializeField] private bool _gameOverDebug = false;

        /// <summary>
        /// Time of the last hint check or completed match. A hint is considered 12 seconds after
        /// it.
        /// </summary>
        private float hintTime;

        /// <summary>
        /// Any nonzero value makes every created item a star, whatever star flag is passed in.
        /// </summary>
        public int SpawnRateStars;
        /// <summary>
        /// A letter is placed with a chance of 1 in this value, so the default of 80 gives 1/80 per
        /// eligible spawn.
        /// </summary>
        public int SpawnRateLetters = 80;

        /// <summary>
        /// Random.Range(0, 100) yields 0..99, and the test is "&lt;= 5", so 6 of 100 outcomes give
        /// a star: 6%.
        /// </summary>
        private const int CHANCE_GENERATION_STAR = 5;

        public event OnRemoveItemEvent RemoveItemEvent;

        public event OnFadeItemEvent FadeItemEvent;

        public event OnFadeItemFromSpawnEvent FadeItemFromSpawnEvent;

        public event OnConvertItemEvent ConvertItemEvent;

        /// <summary>
        /// Raised after a new snapshot is stored and after Load, so listeners can read
        /// CountGridStates again.
        /// </summary>
        public event Action OnChangeGridState;

        /// <summary>
        /// Carries a hint index: 0, 1 or 2 when X2 is affordable, or 4 when only undo is available.
        /// </summary>
        public event Action<int> OnNeedAnimPowerUpHint;

        public event Action OnItemMatched;

        public GridItem[,] GridItems
        {
            get { return gridItems; }
        }
        
        /// <summary>
        /// Index 0 is the current board and index 1 the one before it. AddGridState caps the list
        /// at five.
        /// </summary>
        private List<Dictionary<string, string>> gridStates = new List<Dictionary<string, string>>();
        private void OnEnable()
        {
            // Keeps item availability in step with the X2 power-up while this component is
            // enabled.
            ResourceManager.Instance.X2PowerUp.OnChangeIsUse += X2PowerUp_OnChangeIsUse;
        }

        private void OnDisable()
        {
            // The unsubscribe is skipped when no ResourceManager instance is present.
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.X2PowerUp.OnChangeIsUse -= X2PowerUp_OnChangeIsUse;
            }
        }

        private void Update()
        {
            // Checks at most once every 12 seconds. hintTime is reset even when no hint is raised,
            // so the next check is another 12 seconds away.
            if (Time.time > hintTime + 12)
            {
                // GetCountPaths counts each equal neighbour pair from both sides. A limit of 6
                // therefore means at most three mergeable pairs on a full board.
                if(!gameManager.IsGameOver && GetCountPaths() <= 6)
                    if (ResourceManager.Instance.Stars - ResourceManager.Instance.X2PowerUp.Cost >= 0)
                    {
                        // Random.Range with int bounds excludes the upper bound, so the index is
                        // 0, 1 or 2.
                        OnNeedAnimPowerUpHint?.Invoke(Random.Range(0, 3));
                    }
                    else if (ResourceManager.Instance.Undo.Count > 0)
                    {
                        // Reached only when the stars cannot cover the X2 cost. The else pairs
                        // with the inner star test, not with the game-over test.
                        OnNeedAnimPowerUpHint?.Invoke(4);
                    }
                
                hintTime = Time.time;
            }
        }

        private void GenerateGridItemsPositions()
        {
            // The extra row at index sizeGrid.y is the spawn row used by CreateItem.
            gridItemPositions = new Vector2[sizeGrid.x,sizeGrid.y + 1];
            for (int x = 0; x < sizeGrid.x; x++)
            for (int y = 0; y < sizeGrid.y + 1; y++)
            {
                // Unit spacing plus padding per step. For example, with padding.x = 0.2 and x = 3
                // this gives 3 + 0.6 = 3.6.
                gridItemPositions[x, y] = new Vector2(x + _itemsPaddingVector2.x * x, y + _itemsPaddingVector2.y * y);
                // Only the padding part is centred. With padding.x = 0.2 and 5 columns, every x
                // moves left by 0.5.
                if (moveToCenterOnStart)
                    gridItemPositions[x, y] =
                        gridItemPositions[x, y] - new Vector2(_itemsPaddingVector2.x * sizeGrid.x / 2,
                            _itemsPaddingVector2.y * sizeGrid.y / 2);

                gridItemPositions[x, y] = gridItemPositions[x, y] +
                                          new Vector2(transform.position.x, transform.position.y);

                gridItemPositions[x, y] = gridItemPositions[x, y] + _gridPaddingVector2;
            }
        }

        /// <summary>
        /// Метод спавнит новый элемент со следующими триггер ивентами
        /// </summary>
        private void CreateItem(int x, int y, int number, bool star, int deltaY, int beforeItems, bool generatedOnStart, bool isNeedGenerateLetter = false, char letter = '-')
        {
            // Pooled objects are reused, so every field that matters is set again below.
            var griditemgameobject = TrashMan.spawn(gameSkins.CurrentSkin.ItemPrefab.gameObject , position: new Vector3(), rotation: new UnityEngine.Quaternion());
            griditemgameobject.transform.SetParent(_gridItemsGroupGameObject.transform);
            
            // Stops any tween still running on a reused transform, so it cannot fight the new
            // spawn animation.
            griditemgameobject.transform.DOKill();
            
            var gridItem = griditemgameobject.GetComponent<GridItem>();
            // The cell is filled before the spawn event fires, so handlers already see the item in
            // its cell.
            GridItems[x, y] = gridItem;
            gridItem.Grid = this;
            gridItem.GridInputEvents = GetComponent<GridInput>();
            gridItem.GridSpawnerEvents = GetComponent<GridSpawner>();
            gridItem.GridPositionIntVector2 = new Base.IntVector2(x, y);
            // ResetItem runs before number, star and letter are set, so those values are not wiped
            // by the reset.
            gridItem.ResetItem();
            gridItem.Number = number;
            gridItem.Star = SpawnRateStars == 0 ? star : true;
            // Stays false here. Shuffling elsewhere sets it to true.
            gridItem.IsAvailableToMatch = false;
            
            // Letters are never rolled in the sec60 and sec120 modes. In those modes, and whenever
            // no roll happens, the passed letter (by default '-') is used.
            if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120)
            {
                if (isNeedGenerateLetter && ResourceManager.Instance.DailyQuest.State == DailyQuestState.in_process)
                {
                    if (Random.Range(0, SpawnRateLetters) == 0)
                        gridItem.Letter = ResourceManager.Instance.DailyQuest.CurrentLetter;
                    else
                        gridItem.Letter = letter;
                }
                else
                    gridItem.Letter = letter;
            }
            else
                gridItem.Letter = letter;

            // Every new item starts its fall from the spawn row above column x, whatever its
            // target row is.
            OnFadeItemFromSpawn(gridItemPositions[x, sizeGrid.y], GridItems[x, y], deltaY, beforeItems);
            
            // Reports an achievement when a spawned item already carries one of these values, for
            // example after DoublesDots.
            if(number == 128)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_128");
            if(number == 512)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_512");
            if(number == 256)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_256");
            if(number == 1024)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_1024");
            if(number == 2048)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_2048");
            if(number == 16384)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_16384");

            // Tracks the largest value on the board. ClearField resets it to 0, and it is then
            // rebuilt as items are recreated.
            if (gridMatch != null && gridMatch.CurrMaxElement < number)
                gridMatch.CurrMaxElement = number;
        }

        /// <summary>
        /// Drops every item in one column onto the nearest item or the floor below it.
        /// </summary>
        private void CheckAllItemsInColumnHaveGround(int x)
        {
            // Scans bottom-up, so lower items settle first and higher ones measure gaps against
            // cells that are already updated. For example, with items at rows 0 and 3 only, the
            // item at row 3 has delta 2 and moves to row 1.
            for (int y = 0; y < sizeGrid.y; y++)
            {
                if ( GridItems[x, y] == null)
                    continue;

                int groundDelta = GetGridItemGroundDelta(GridItems[x, y]);

                if (groundDelta == 0)
                    continue;
                var endY = y - groundDelta;
                // The fade event starts before the array is updated. Listeners get the target row
                // as endY.
                OnFadeItem(GridItems[x, y], endY, false);
                GridItems[x, endY] = GridItems[x, y];
                GridItems[x, endY].GridPositionIntVector2 = new Base.IntVector2(x, endY);
                GridItems[x, y] = null;
            }
        }

        /// <summary>
        /// Counts the empty cells directly below an item, stopping at the first occupied cell or at
        /// row 0.
        /// </summary>
        private int GetGridItemGroundDelta(GridItem gridItem)
        {
            int x = gridItem.GridPositionIntVector2.x;
            if (gridItem.GridPositionIntVector2.y == 0)
                return 0;
            int delta = 0;
            for (int y = gridItem.GridPositionIntVector2.y - 1; y >= 0; y--)
            {
                if (gridItems[x, y] != null)
                {
                    return delta;
                }

                delta++;
            }

            return delta;
        }

        /// <summary>
        /// Assumes the column has already settled, so all of its empty cells sit at the top.
        /// </summary>
        private void CheckNeedToGenerateItemsSpaces(int x)
        {
            int fillY = 0;
            for (int y = 0; y < sizeGrid.y; y++)
            {
                if (gridItems[x, y] == null)
                    fillY++;
            }

            int beforeItems = 0;
            if (fillY > 0)
            {
                // Fills from the lowest empty row upward. For example, with 5 rows and 2 empties,
                // endY is 3 and then 4.
                for (int y = fillY; y > 0; y--)
                {
                    var endY = sizeGrid.y - y;
                    // Re-read on every pass, so once one new item gets a letter, the rest of this
                    // refill sees it. A new letter can be rolled only while no item on the board
                    // shows one.
                    var isNeedGenerateLetter = GetLetterOnGrid().Equals('-') ? false : true;

                    bool star = false;
                    // Stars are never spawned in the moves30 and moves60 modes.
                    if (ResourceManager.Instance.CurrentGameMode != GameMode.moves30 && ResourceManager.Instance.CurrentGameMode != GameMode.moves60)
                    {
                        int starRandomValue = UnityEngine.Random.Range(0, 100);
                        if (starRandomValue <= CHANCE_GENERATION_STAR)
                            star = true;
                    }


                    // deltaY is rows - endY + 1, which for row 3 of 5 gives 3. beforeItems is 0,
                    // 1, 2… in spawn order within this column.
                    CreateItem(x, endY, GetComponent<GridSpawner>().GenerateNextNumber(), star,
                        GridItems.GetLength(1) - endY + 1, beforeItems, false, !isNeedGenerateLetter);
                    beforeItems++;
                }
            }
        }

        /// <summary>
        /// Returns a letter shown on the board, or '-' when there is none. The break leaves only
        /// the inner loop, so a letter in a later column overwrites one found earlier.
        /// </summary>
        private char GetLetterOnGrid()
        {
            var letter = '-';
            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int t = 0; t < GridItems.GetLength(1); t++)
                {
                    if (GridItems[i, t] != null)
                    {
                        GridItem choosenGridItem = GridItems[i, t];
                        if (choosenGridItem != null)
                        {
                            if (!choosenGridItem.Letter.Equals('-'))
                            {
                                letter = choosenGridItem.Letter;
                                break;
                            }
                        }
                    }
                }
            }

            return letter;
        }

        public void CheckGameOverAfterClick()
        {
            if (CheckGameOver())
            {
                gameManager.GameOver();
            }
        }
        
        /// <summary>
        /// Метод возвращает координаты всех элементов, на данный момент находящихся на игровом поле
        /// </summary>
        public Vector2[,] GetGridItemPositions()
        {
            return gridItemPositions;
        }

        /// <summary>
        /// Raises the remove event with the item it merges into. The cell is cleared at once, while
        /// the object returns to the pool 0.3 s later.
        /// </summary>
        public void RemoveItem(GridItem takenGridItem, GridItem removeGridItem)
        {
            OnRemoveItem(takenGridItem, removeGridItem);
            TrashMan.despawnAfterDelay(takenGridItem.gameObject , 0.3f);
            GridItems[takenGridItem.GridPositionIntVector2.x, takenGridItem.GridPositionIntVector2.y] = null;
        }
        
        /// <summary>
        /// Same as the two-item overload, but with no merge target.
        /// </summary>
        public void RemoveItem(GridItem removeGridItem)
        {
            OnRemoveItem(removeGridItem, null);
            TrashMan.despawnAfterDelay(removeGridItem.gameObject , 0.3f);
            GridItems[removeGridItem.GridPositionIntVector2.x, removeGridItem.GridPositionIntVector2.y] = null;
        }

        /// <summary>
        /// For each listed column, first settles the items and then refills the empty top cells.
        /// The order matters because refilling expects the empties to be at the top.
        /// </summary>
        public void CheckAllItemsInColumnsHaveGround(List<int> needToCheckColumns)
        {
            for (int i = 0; i < needToCheckColumns.Count; i++)
            {
                CheckAllItemsInColumnHaveGround(needToCheckColumns[i]);
                if (!GetComponent<GridTutorial>())
                    CheckNeedToGenerateItemsSpaces(needToCheckColumns[i]);
            }
        }

        /// <summary>
        /// Runs the game-over check before saving, so the saved IsGameOver flag matches the board
        /// that just ended.
        /// </summary>
        public void ItemMatchComplete(List<int> needToCheckColumns)
        {
            if (CheckGameOver())
            {
                gameManager.GameOver();
            }

            GridStateSave();
            // Restarts the 12-second hint timer after each match.
            hintTime = Time.time;
            
            OnItemMatched?.Invoke();
        }

        public void ConvertItem(GridItem gridItemGameObject)
        {
            if (this.GetComponent<GridTutorial>())
            {
                GetComponent<GridTutorial>().CheckTutorialIsComplite(gridItemGameObject.GridPositionIntVector2);
            }
            OnConvertItem(gridItemGameObject);
            // The star is cleared after the convert event, so handlers still see Star as it was.
            gridItemGameObject.Star = false;
            var number = gridItemGameObject.Number;
            
            if(number == 128)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_128");
            if(number == 512)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_512");
            if(number == 256)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_256");
            if(number == 1024)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_1024");
            if(number == 2048)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_2048");
            if(number == 16384)
                GameServicesIntegration.Instance.ReportAchievement("ACHIEVEMENT_ID_16384");
            
            // Records the converted value as the best cell for the current mode.
            ResourceManager.Instance.SetBestCellNum(number, ResourceManager.Instance.CurrentGameMode);
        }

        /// <summary>
        /// Starts a fresh board at the given size. History slots 1 and 2 in ResourceManager are
        /// emptied because Save overwrites only the slots it has snapshots for.
        /// </summary>
        public void GenerateStartField(Base.IntVector2 sizeGrid, Vector2 gridPadding)
        {
            ClearField();
            
            ResourceManager.Instance.GridValues_1 = new Dictionary<string, string>();
            ResourceManager.Instance.GridValues_2 = new Dictionary<string, string>();
            
            this.sizeGrid = sizeGrid;
            _gridPaddingVector2 = gridPadding;
            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];
            GenerateGridItemsPositions();
            gridStates = new List<Dictionary<string, string>>();
            // Cells are filled 0.3 s later by GenerateStartFieldCallback, which also saves the
            // first snapshot.
            DOVirtual.DelayedCall(0.3f, GenerateStartFieldCallback);
        }

        /// <summary>
        /// Keeps the current sizeGrid. The list is read column by column, with index x * rows + y,
        /// so it needs at least columns × rows entries.
        /// </summary>
        public void GenerateStartField(List<int> numbersList)
        {
            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];
            GenerateGridItemsPositions();
            int i = 0;
            for (int x = 0; x < sizeGrid.x ; x++)
            {
                for (int y = 0; y < sizeGrid.y ; y++)
                {
                    CreateItem(x, y, numbersList[i], false, gridItems.GetLength(1) - y + 2, y, true);
                    i++;
                }
            }
        }

        /// <summary>
        /// Undo. Needs at least two snapshots, because GetPrevGridState reads index 1.
        /// </summary>
        public void RevertToPrevState()
        {
            ClearField();
            
            var currentGridState = GetCurrentGridState();
            var prevGridState = GetPrevGridState();


            var currentLetter = "-";
            // Finds a letter in the current snapshot. As in GetLetterOnGrid, a letter in a later
            // column wins.
            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int t = 0; t < GridItems.GetLength(1); t++)
                {
                    var letterGridVal = "DeskLetter" + i + "_" + t;
                    if (currentGridState.ContainsKey(letterGridVal))
                    {
                        if (!currentGridState[letterGridVal].Equals("-"))
                        {
                            currentLetter = currentGridState[letterGridVal];
                            break;
                        }
                    }
                }
            }

            var prevLetter = "-";
            var prevLetterKey = string.Empty;
            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int t = 0; t < GridItems.GetLength(1); t++)
                {
                    var letterGridVal = "DeskLetter" + i + "_" + t;
                    if (prevGridState.ContainsKey(letterGridVal))
                    {
                        if (!prevGridState[letterGridVal].Equals("-"))
                        {
                            prevLetter = prevGridState[letterGridVal];
                            prevLetterKey = letterGridVal;
                            break;
                        }
                    }
                }
            }

            // When the previous board showed a different letter than the current one, that letter
            // is cleared to '-' before rebuilding. This edits the stored previous snapshot in
            // place.
            if (!prevLetter.Equals(currentLetter) && !prevLetterKey.Equals(string.Empty))
                prevGridState[prevLetterKey] = "-";
            
            CreateFieldFromDictionary(prevGridState);
            
            // Both snapshots are dropped and the rebuilt board is saved as the new newest. History
            // [C, P, Q] therefore becomes [rebuilt P, Q].
            gridStates.Remove(currentGridState);
            gridStates.Remove(prevGridState);
            
            GridStateSave();
            
            Debug.Log("RevertToPrevState");
        }

        /// <summary>
        /// Fills every empty cell with a spawner number. Cells stay empty after ClearField, so this
        /// fills the whole board.
        /// </summary>
        public void GenerateStartFieldCallback()
        {
            for (int i = 0; i < GridItems.GetLength(0); i++)
            {
                for (int t = 0; t < GridItems.GetLength(1); t++)
                {
                    if (GridItems[i, t] == null)
                    {
                        CreateItem(i, t,
                            GetComponent<GridSpawner>().GenerateNextNumber(), false, GridItems.GetLength(1) - t, t, false);
                    }
                }
            }
            
            // With history just cleared, this always stores the first snapshot.
            GridStateSave();
        }

        /// <summary>
        /// Keeps a number and its letter together so they move as a pair when values are
        /// reassigned.
        /// </summary>
        private struct NumLetter
        {
            public System.Int32 number;
            public char letter;

            public NumLetter(System.Int32 number, char letter)
            {
                this.number = number;
                this.letter = letter;
            }
        }
        
        /// <summary>
        /// Clears the undo history and redistributes the values below 32: they are sorted ascending
        /// and laid back in column-major scan order. Items of 32 and above keep their values. Every
        /// cell must hold an item.
        /// </summary>
        public void ShuffleElements()
        {

            gridStates = new List<Dictionary<string, string>>();
            ResourceManager.Instance.GridValues_1 = new Dictionary<string, string>();
            ResourceManager.Instance.GridValues_2 = new Dictionary<string, string>();

            List<NumLetter> numbers = new List<NumLetter>();

            for (int x = 0; x < GridItems.GetLength(0); x++)
            {
                for (int y = 0; y < GridItems.GetLength(1); y++)
                {
                    var item = GridItems[x, y];
                    if (item.Number < 32)
                    {
                        numbers.Add(new NumLetter(item.Number, item.Letter));
                    }
                    
                    // Every item, whatever its value, has its tweens stopped, is reactivated, is
                    // made matchable, and plays its shuffle toward its own cell position.
                    item.KillTweens();
                    item.gameObject.SetActive(true);
                    item.IsAvailableToMatch = true;
                    item.Shuffle(gridItemPositions[x, y]);
                }
            }

            // Ascending by number. List.Sort is not stable, so the order of letters among equal
            // numbers is not fixed.
            numbers.Sort((a, b) =>
            {
                if (a.number > b.number)
                    return 1;
                else if (a.number < b.number)
                    return -1;
                else
                    return 0;
            });
            
            // After 0.5 s the sorted values are written back in the same scan order. count assumes
            // the same cells still hold values below 32 at that moment.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                int count = 0;
                for (int x = 0; x < GridItems.GetLength(0); x++)
                {
                    for (int y = 0; y < GridItems.GetLength(1); y++)
                    {
                        var item = GridItems[x, y];
                        if (item.Number < 32)
                        {
                            item.Number = numbers[count].number;
                            item.Letter = numbers[count].letter;
                            count++;
                        }
                    }
                }
            });

            // Saves 1.2 s later, after the reassignment above. This becomes the only snapshot,
            // because history was cleared.
            DOVirtual.DelayedCall(1.2f, GridStateSave);
        }


        /// <summary>
        /// Turning X2 on makes items at or above the board's current maximum unavailable for it.
        /// Turning X2 off makes every item available again.
        /// </summary>
        private void X2PowerUp_OnChangeIsUse(bool isUse)
        {
            // The power-up can change before any board has been allocated.
            if (GridItems == null)
                return;
            
            if (isUse)
            {
                for (int i = 0; i < GridItems.GetLength(0); i++)
                {
                    for (int t = 0; t < GridItems.GetLength(1); t++)
                    {
                        GridItem item = GridItems[i, t];
                        if (item != null)
                        {
                            if (item.Number >= gridMatch.CurrMaxElement)
                            {
                                item.SetAvailableToX2PowerUp(false);
                            }
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < GridItems.GetLength(0); i++)
                {
                    for (int t = 0; t < GridItems.GetLength(1); t++)
                    {
                        GridItem item = GridItems[i, t];
                        if (item != null)
                        {
                            item.SetAvailableToX2PowerUp(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This rebuilds the board at a new size or padding from the newest stored state without
        /// changing the history. Before any board is loaded there is nothing to rebuild.
        /// </summary>
        public void RefreshField(Base.IntVector2 sizeGrid, Vector2 gridPadding)
        {
            if (gridStates.Count == 0)
                return;
            // A smaller size ignores the extra keys in the snapshot. A larger size fills the
            // missing cells with spawner numbers, because CreateFieldFromDictionary falls back
            // when a key is absent.
            ClearField();
            
            this.sizeGrid = sizeGrid;
            _gridPaddingVector2 = gridPadding;
            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];
            GenerateGridItemsPositions();
            var currentState = GetCurrentGridState();
            CreateFieldFromDictionary(currentState);
        }

        /// <summary>
        /// Returns items to the pool at once, with no delay, and empties every cell. The array size
        /// stays as it is.
        /// </summary>
        public void ClearField()
        {
            if (gridItems == null)
                return;
            
            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int t = 0; t < gridItems.GetLength(1); t++)
                {
                    if(gridItems[i,t] != null)
                        TrashMan.despawn(gridItems[i,t].gameObject);
                    gridItems[i,t] = null;
                }
            }

            // Resets the maximum so CreateItem can rebuild it from whatever is spawned next.
            if (gridMatch != null)
                gridMatch.CurrMaxElement = 0;
        }

        /// <summary>
        /// Any empty or zero cell means the board is not over. Otherwise, for every cell it counts
        /// the neighbours and how many of them differ.
        /// </summary>
        private bool CheckGameOver()
        {
            bool isGameOver = false;
            int checkCount = 0;
            int checkAvailableCount = 0;

            if (_gameOverDebug)
                return true;
            
            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int t = 0; t < gridItems.GetLength(1); t++)
                {
                    if (gridItems[i, t] == null)
                        return false;

                    if (gridItems[i, t].Number == 0)
                        return false;
                    
                    if (i > 0)
                    {
                        checkCount++;
                        if (gridItems[i - 1, t] == null)
                            return false;
                        if (gridItems[i - 1, t].Number != gridItems[i,t].Number)
                            checkAvailableCount++;
                    }

                    if (t > 0)
                    {
                        checkCount++;
                        if (gridItems[i, t - 1] == null)
                            return false;
                        if (gridItems[i, t - 1].Number != gridItems[i,t].Number)
                            checkAvailableCount++;
                    }

                    if (i < gridItems.GetLength(0) - 1)
                    {
                        checkCount++;
                        if (gridItems[i + 1, t] == null)
                            return false;
                        if (gridItems[i + 1, t].Number != gridItems[i,t].Number)
                            checkAvailableCount++;
                    }
                    if (t < gridItems.GetLength(1) - 1)
                    {
                        checkCount++;
                        if (gridItems[i, t + 1] == null)
                            return false;
                        if (gridItems[i, t + 1].Number != gridItems[i,t].Number)
                            checkAvailableCount++;
                    }
                    
                    // Both counts are running totals, so the final result is true only if every
                    // neighbour of every cell differs. A board of 2 4 / 4 2 is over, while 2 4 / 4
                    // 4 is not.
                    isGameOver = checkAvailableCount == checkCount;
                }
            }
            
            return isGameOver;
        }
        
        /// <summary>
        /// Runs the same test on a saved snapshot, so the board does not need to be loaded.
        /// </summary>
        public static bool CheckGameOver(GameMode mode, Dictionary<string, string> gridValues)
        {
            // A stored IsGameOver flag of "1" decides the result before anything else is checked.
            if (gridValues.ContainsKey("IsGameOver") && gridValues["IsGameOver"].Equals("1"))
                return true;
            
            bool isGameOver = false;
            int checkCount = 0;
            int checkAvailableCount = 0;
            // The board size comes only from the mode: 5×5 unless the mode is m3x3 or m4x4.
            Base.IntVector2 size = new Base.IntVector2(5,5);

            switch (mode)
            {
                case GameMode.m3x3:
                    size = new Base.IntVector2(3,3);
                    break;
                case GameMode.m4x4:
                    size = new Base.IntVector2(4,4);
                    break;
            }
            
            // Running out of time in a timed mode, or out of moves in a moves mode, ends the game
            // whatever the board looks like.
            if(ResourceManager.Instance.CountdownModeTimer <= 0 && (mode == GameMode.sec60 || mode == GameMode.sec120))
                return true;
            if(ResourceManager.Instance.CountMoves <= 0 && (mode == GameMode.moves30 || mode == GameMode.moves60))
                return true;
            
            for (int i = 0; i < size.x; i++)
            {
                for (int t = 0; t < size.y; t++)
                {
                    string currentKey = "Desk" + i + "_" + t;
                    
                    if (!gridValues.ContainsKey(currentKey))
                        return false;
                    
                    // Convert.ToInt32 throws a FormatException if the stored value is not numeric.
                    int currNum = Convert.ToInt32(gridValues[currentKey]);
                    
                    if (i > 0)
                    {
                        checkCount++;
                        var prev0 = "Desk" + (i - 1) + "_" + t;
                        if (!gridValues.ContainsKey(prev0))
                            return false;
                        // Compares the stored strings, not the numbers. Unlike the instance check,
                        // a "0" value is treated like any other value.
                        if (!gridValues[prev0].Equals(gridValues[currentKey]))
                            checkAvailableCount++;
                    }

                    if (t > 0)
                    {
                        checkCount++;
                        var prev1 = "Desk" + i + "_" + (t - 1);
                        if (!gridValues.ContainsKey(prev1))
                            return false;
                        if (!gridValues[prev1].Equals(gridValues[currentKey]))
                            checkAvailableCount++;
                    }

                    if (i < size.x - 1)
                    {
                        checkCount++;
                        var prev2 = "Desk" + (i  + 1)+ "_" + t;
                        if (!gridValues.ContainsKey(prev2))
                            return false;
                        if (!gridValues[prev2].Equals(gridValues[currentKey]))
                            checkAvailableCount++;
                    }
                    if (t < size.y - 1)
                    {
                        checkCount++;
                        var prev3 = "Desk" + i + "_" + (t + 1);
                        if (!gridValues.ContainsKey(prev3))
                            return false;
                        if (!gridValues[prev3].Equals(gridValues[currentKey]))
                            checkAvailableCount++;
                    }
                    
                    isGameOver = checkAvailableCount == checkCount;
                }
            }
            
            return isGameOver;
        }

        /// <summary>
        /// Counts ordered neighbour pairs with equal numbers, so each mergeable pair adds 2. A
        /// single pair of 8s next to each other gives 2.
        /// </summary>
        private int GetCountPaths()
        {
            int count = 0;
            
            if (_gameOverDebug || gridItems == null)
                return count;
            
            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int t = 0; t < gridItems.GetLength(1); t++)
                {
                    // Stops at the first empty or zero cell and returns the partial count so far.
                    if (gridItems[i, t] == null)
                        return count;

                    if (gridItems[i, t].GetComponent<GridItem>().Number == 0)
                        return count;
                    
                    if (i > 0 && gridItems[i - 1, t] != null &&
                        gridItems[i - 1, t].GetComponent<GridItem>().Number == gridItems[i, t].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }

                    if (t > 0 && gridItems[i, t - 1] != null &&
                        gridItems[i, t - 1].GetComponent<GridItem>().Number == gridItems[i, t].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }

                    if (i < gridItems.GetLength(0) - 1 && gridItems[i + 1, t] != null &&
                        gridItems[i + 1, t].GetComponent<GridItem>().Number == gridItems[i, t].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }


                    if (t < gridItems.GetLength(1) - 1 && gridItems[i, t + 1] != null &&
                        gridItems[i, t + 1].GetComponent<GridItem>().Number == gridItems[i, t].GetComponent<GridItem>().Number)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        public void GameOverAnimation()
        {
            if (_gridAnimationsGameObject)
            {
                _gridAnimationsGameObject.GetComponent<GridAnimations>().GameOverAnimation(GridItems);
            }
        }

        /// <summary>
        /// Stores the board as a new snapshot only if it differs from the newest one, so repeated
        /// calls on an unchanged board change nothing.
        /// </summary>
        private void GridStateSave()
        {
            if (this.GetComponent<GridTutorial>())
                return;
            
            var currentState = GridItemsToDictionary(GridItems);

            if (gridStates.Count > 0)
            {
                // The two snapshots are compared through their serialized text.
                if (!GridStateToString(currentState).Equals(GridStateToString(GetCurrentGridState())))
                {
                    AddGridState(currentState);
                    Save();
                    OnChangeGridState?.Invoke();
                }
            }
            else
            {
                AddGridState(currentState);
                Save();
                OnChangeGridState?.Invoke();
            }
        }

        /// <summary>
        /// Joins the entries as key|value; in dictionary enumeration order. Two snapshots compare
        /// equal only if both their content and their order match.
        /// </summary>
        private string GridStateToString(Dictionary<string, string> grid)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var valuePair in grid)
            {
                builder.Append(valuePair.Key + "|" + valuePair.Value + ";");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Inserts the newest at index 0 and drops anything beyond five. For example, a sixth
        /// insert removes the oldest.
        /// </summary>
        private void AddGridState(Dictionary<string, string> state)
        {
            gridStates.Insert(0, state);

            if (gridStates.Count > 5)
                gridStates.RemoveRange(5, gridStates.Count - 5);
        }

        private Dictionary<string, string> GetCurrentGridState()
        {
            // Throws ArgumentOutOfRangeException when there is no snapshot. RefreshField checks
            // for this first.
            return gridStates[0];
        }

        private Dictionary<string, string> GetPrevGridState()
        {
            return gridStates[1];
        }
        
        /// <summary>
        /// Returns null when there are fewer than three snapshots.
        /// </summary>
        private Dictionary<string, string> GetPrevPrevGridState()
        {
            if (gridStates.Count > 2)
                return gridStates[2];
            return null;
        }

        /// <summary>
        /// Writes three keys per cell plus IsGameOver, so a 5×5 board gives 76 entries. An empty
        /// cell is stored as "0", "0", "-".
        /// </summary>
        private Dictionary<string, string> GridItemsToDictionary(GridItem[,] items)
        {
            Dictionary<string, string> gridValues = new Dictionary<string, string>();
            for (int i = 0; i < items.GetLength(0); i++)
            {
                for (int t = 0; t < items.GetLength(1); t++)
                {
                    var item = items[i, t];
                    if (items[i, t] != null)
                    {
                        gridValues.Add("Desk" + i + "_" + t, item.Number.ToString());
                        gridValues.Add("DeskStar" + i + "_" + t, item.Star ? "1" : "0");
                        gridValues.Add("DeskLetter" + i + "_" + t, item.Letter.ToString());
                    }
                    else
                    {
                        gridValues.Add("Desk" + i + "_" + t, "0");
                        gridValues.Add("DeskStar" + i + "_" + t, "0");
                        gridValues.Add("DeskLetter" + i + "_" + t, "-");
                    }
                }
            }

            // The flag comes from the live gridItems array, not from the items parameter.
            gridValues.Add("IsGameOver", CheckGameOver() ? "1" : "0");

            return gridValues;
        }
        
        /// <summary>
        /// Number of stored snapshots, from 0 to 5.
        /// </summary>
        public int CountGridStates { get { return gridStates.Count; } }

        /// <summary>
        /// Mirrors at most the newest three snapshots. A slot with no matching snapshot keeps its
        /// old value, which is why callers reset GridValues_1 and GridValues_2 themselves.
        /// </summary>
        private void Save()
        {
            ResourceManager.Instance.GridValues_0 = gridStates[0];
            if (gridStates.Count > 1)
            {
                ResourceManager.Instance.GridValues_1 = gridStates[1];
            }

            if (gridStates.Count > 2)
            {
                ResourceManager.Instance.GridValues_2 = gridStates[2];
            }
        }

        /// <summary>
        /// Rebuilds the board from ResourceManager.GridValues_0 and then rebuilds the history from
        /// the non-empty saved slots, in order.
        /// </summary>
        public void Load(Base.IntVector2 sizeGrid, Vector2 gridPadding)
        {
            ClearField();
            this.sizeGrid = sizeGrid;
            _gridPaddingVector2 = gridPadding;
            gridItems = new GridItem[sizeGrid.x, sizeGrid.y];
            GenerateGridItemsPositions();
            
            // The field is built before the history is set up. An empty GridValues_0 leaves every
            // cell to spawner numbers.
            CreateFieldFromDictionary(ResourceManager.Instance.GridValues_0);

            // The history list stores the same dictionary objects that ResourceManager holds.
            gridStates = new List<Dictionary<string, string>>();
            if (ResourceManager.Instance.GridValues_0.Count > 0)
            {
                if (gridStates.Count > 0)
                {
                    gridStates[0] = ResourceManager.Instance.GridValues_0;
                }
                else
                {
                    gridStates.Add(ResourceManager.Instance.GridValues_0);
                }

            }

            // When GridValues_0 is empty, a non-empty slot 1 ends up at index 0 and becomes the
            // current snapshot.
            if (ResourceManager.Instance.GridValues_1.Count > 0)
            {
                if (gridStates.Count > 1)
                {
                    gridStates[1] = ResourceManager.Instance.GridValues_1;
                }
                else
                {
                    gridStates.Add(ResourceManager.Instance.GridValues_1);
                }
            }

            if (ResourceManager.Instance.GridValues_2.Count > 0)
            {
                if (gridStates.Count > 2)
                {
                    gridStates[2] = ResourceManager.Instance.GridValues_2;
                }
                else
                {
                    gridStates.Add(ResourceManager.Instance.GridValues_2);
                }
            }
            
            OnChangeGridState?.Invoke();
        }

        /// <summary>
        /// Fills only empty cells. A missing key or a stored 0 falls back to a spawner number, a
        /// missing star key means no star, and a missing letter key means '-'.
        /// </summary>
        private void CreateFieldFromDictionary(Dictionary<string, string> gridValues)
        {
            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int t = 0; t < gridItems.GetLength(1); t++)
                {
                    if (gridItems[i, t] == null)
                    {
                        var key = "Desk" + i + "_" + t;
                        var keyStar = "DeskStar" + i + "_" + t;
                        var letter = "DeskLetter" + i + "_" + t;
                        var number = GetComponent<GridSpawner>().GenerateNextNumber();
                        var star = false;
                        var letterChar = '-';
                        if (gridValues.ContainsKey(key))
                        {
                            number = Convert.ToInt32(gridValues[key]);
                        }

                        if (gridValues.ContainsKey(keyStar))
                        {
                            star = gridValues[keyStar].Equals("1");
                        }

                        if (gridValues.ContainsKey(letter))
                        {
                            // Convert.ToChar on a string needs exactly one character, and throws a
                            // FormatException otherwise.
                            letterChar = Convert.ToChar(gridValues[letter]);
                        }

                        if (number == 0)
                        {
                            number = GetComponent<GridSpawner>().GenerateNextNumber();
                        }

                        // Letter rolling is turned off, so a rebuilt cell shows only its stored
                        // letter.
                        CreateItem(i, t, number, star, gridItems.GetLength(1) - t + 2, t, true, false, letterChar);
                    }
                    else
                    {
                        Debug.Log("Is Null");
                    }
                }
            }
        }

        /// <summary>
        /// Doubles every cell value and rebuilds the board. For example, 64 becomes 128, which
        /// CreateItem reports as an achievement. No snapshot is saved here.
        /// </summary>
        public void DoublesDots()
        {
            var gridValues = GridItemsToDictionary(GridItems);
            var keys = new List<string>(gridValues.Keys);
            
            foreach (var key in keys)
            {
                // The IsGameOver entry also passes this filter and gets doubled, but
                // CreateFieldFromDictionary never reads it.
                if (!key.Contains("DeskStar") && !key.Contains("DeskLetter") )
                {
                    // Empty cells stay "0" and are refilled with spawner numbers when the board is
                    // rebuilt.
                    gridValues[key] = (Convert.ToInt32(gridValues[key]) * 2).ToString();
                }
            }
            ClearField();
            CreateFieldFromDictionary(gridValues);
        }


        #region Implementation of IGridEvents

        protected virtual void OnRemoveItem(GridItem gridItem, GridItem removeToGridItem)
        {
            RemoveItemEvent?.Invoke(gridItem, removeToGridItem);
        }

        protected virtual void OnFadeItem(GridItem griditemgameobject, int endY, bool resetItem)
        {
            FadeItemEvent?.Invoke(griditemgameobject, endY, resetItem);
        }

        protected virtual void OnConvertItem(GridItem convertedGridItem)
        {
            ConvertItemEvent?.Invoke(convertedGridItem);
        }

        protected virtual void OnFadeItemFromSpawn(Vector2 spawnpositionvector2, GridItem fadetogameobject, int deltaY, int beforeY)
        {
            // Logs when nothing is subscribed. The item is placed in its cell either way.
            if (FadeItemFromSpawnEvent != null)
                FadeItemFromSpawnEvent(spawnpositionvector2, fadetogameobject, deltaY, beforeY);
            else
                Debug.Log("Handler is null");
        }

        #endregion

        public delegate void OnConvertItemEvent(GridItem convertedGridItem);

        public delegate void OnFadeItemEvent(GridItem gridItemGameObject, int endY, bool resetItem);

        public delegate void OnFadeItemFromSpawnEvent(Vector2 spawnPositionVector2, GridItem fadeToGameObject, int deltaY, int beforeY);

        public delegate void OnRemoveItemEvent(GridItem gridItemGameObject, GridItem removeToGameObject);
    }
}
