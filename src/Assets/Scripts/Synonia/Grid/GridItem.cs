/*
 * Represents one cell of the number grid: it holds the cell's value, star, optional letter and
 * grid coordinates, keeps its visuals in step with them, and turns mouse presses and mouse-overs
 * into selection calls on the input handler. A press either fires an armed power-up on this cell
 * or starts or extends a chain. Entering a cell extends the chain with an adjacent matching cell
 * or fills a straight row or column run up to it. Every chain step requires Playing or Tutorial
 * state, no shuffle in progress and input not blocked. The grid, input, spawner and game-manager
 * references are supplied from outside after creation.
 */
using Assets.Base;
using DG.Tweening;
using TMPro;
using UnityEngine;
using net.priririx.lines2k;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.UI;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridItem : MonoBehaviour
    {
        /// <summary>
        /// Marks this cell as part of the current chain; set when pressed or taken, cleared on
        /// mouse-up or reset. Dragged cells stop mouse-enter from re-taking them and block
        /// straight-line fills through them.
        /// </summary>
        private bool _drag;
        private bool _match;

        [SerializeField] private GameObject container;
        [SerializeField] private SpriteRenderer[] graphics;
        [SerializeField] private TextMeshPro numberText;
        [SerializeField] private GameObject _starGameObject;
        [SerializeField] private GameObject _notAvailableGameObject;
        [SerializeField] private CircleCollider2D circleCollider;

        private bool _star;
        private int _number;

        /// <summary>
        /// Items start matchable and usable by the doubling power-up; both flags are changed from
        /// outside.
        /// </summary>
        private bool isAvailableToMatch = true;
        private bool isAvailableToX2PowerUp = true;
        /// <summary>
        /// '-' is the no-letter value; Letter and GridMatch both test against it.
        /// </summary>
        private char letter = '-';
        private bool isShuffle;

        /// <summary>
        /// Column (x) and row (y) of the cell, used to index grid.GridItems[x, y] and to test
        /// adjacency.
        /// </summary>
        [SerializeField] private IntVector2 _gridPositionIntVector2;

        private Grid grid;
        private IGridInputEvents _gridInputEvents;
        private IGridSpawnerEvents _gridSpawnerEvents;
        private IGameManagerEvents _gameManagerEvents;
        private GameSkins gameSkins;

        public SpriteRenderer MainRenderer => graphics[0];
        public bool IsAvailableToMatch
        {
            get => isAvailableToMatch;
            set
            {
                // In Tutorial state every assignment leaves the item matchable, so tutorial steps
                // cannot lock cells.
                if(_gameManagerEvents.GetGameState() != GameState.Tutorial)
                    isAvailableToMatch = value;
                else
                    isAvailableToMatch = true;
            }

        }
        public bool IsAvailableToX2PowerUp => isAvailableToX2PowerUp;

        public GameObject StarGameObject => _starGameObject;
        public bool Star
        {
            get { return _star; }
            set
            {
                // Toggling the star object here keeps the field and the visual in step.
                _star = value;
                if (_star)
                    _starGameObject.SetActive(true);
                else
                    _starGameObject.SetActive(false);
            }
        }
        public int Number
        {
            get { return _number; }
            set
            {
                _number = value;
                // Zero means an empty cell: the container is hidden and the collider disabled, so
                // the cell stops receiving Unity mouse messages. Text and colors are refreshed
                // only for non-zero values, because the skin lookup is keyed by number.
                if (Number == 0)
                {
                    container.SetActive(false);
                    if (_number == 0)
                        circleCollider.enabled = false;
                }
                else
                {
                    container.SetActive(true);
                    circleCollider.enabled = true;
                    numberText.text = _number.FormatGameNumber();
                    UpdateCurrentColor();
                }
            }
        }
        public char Letter
        {
            get => letter;
            set
            {
                letter = value;
                // A real letter overrides the displayed number text; assigning '-' leaves the text
                // as it is until Number is next set.
                if (!letter.Equals('-'))
                    numberText.text = letter.ToString();

            }
        }
        public bool Drag
        {
            get { return _drag; }
            set { _drag = value; }
        }

        /// <summary>
        /// Both tweens start at once: the first moves the item to (0, -2) in 0.4 s, and the second
        /// waits 0.6 s and returns it to defaultPos by 1.0 s. isShuffle stays true until that
        /// second tween completes, and the mouse handlers ignore the item meanwhile.
        /// </summary>
        public void Shuffle(Vector2 defaultPos)
        {
            this.isShuffle = true;
            transform.DOMove(new Vector2(0, -2), 0.4f);
            transform.DOMove(defaultPos, 0.4f).SetDelay(0.6f).OnComplete(()=>
            {
                this.isShuffle = false;
            });
        }

        public IntVector2 GridPositionIntVector2
        {
            get { return _gridPositionIntVector2; }
            set { _gridPositionIntVector2 = value; }
        }
        public Grid Grid
        {
            set { grid = value; }
        }

        public IGridInputEvents GridInputEvents
        {
            set { _gridInputEvents = value; }
        }

        public IGridSpawnerEvents GridSpawnerEvents
        {
            get => _gridSpawnerEvents;
            set => _gridSpawnerEvents = value;
        }

        public IGameManagerEvents GameManagerEvents
        {
            set => _gameManagerEvents = value;
        }
        public GameSkins GameSkins
        {
            set => gameSkins = value;
        }

        public Sequence FadeFromSpawnSequence { get; internal set; }
        public Sequence FadeToSequence { get; internal set; }

        /// <summary>
        /// Looks up skins and the game manager for items that are never handed them; values passed
        /// through the property setters after instantiation replace these.
        /// </summary>
        private void Awake()
        {
            gameSkins = FindObjectOfType<GameSkins>();
            _gameManagerEvents = FindObjectOfType<GameManager>();
        }
        private void Start()
        {
            // Re-assigning runs the setter, so the star object matches the field's value at start.
            Star = Star;
        }

        public void ResetItem()
        {
            // Number = 0 also hides the cell and disables its collider.
            Number = 0;
            Star = false;
            _drag = false;
        }

        public void OnItemDragStart()
        {
            _drag = true;
        }

        public void GridItemMouseDown()
        {
            // Guards run in order: game state, shuffle, input block, then the doubling-power-up
            // flag. A cell marked unavailable for that power-up therefore ignores presses
            // entirely.
            if (_gameManagerEvents.GetGameState() != GameState.Playing &&
                _gameManagerEvents.GetGameState() != GameState.Tutorial)
                return;
            if (isShuffle)
                return;

            if (_gridInputEvents.IsBlockInput())
                return;

            if (isAvailableToX2PowerUp == false)
                return;

            // The game-over check runs only for an ordinary press, not when a power-up is armed.
            if(!ResourceManager.Instance.X2PowerUp.IsUse && !ResourceManager.Instance.HammerPowerUp.IsUse)
                grid.CheckGameOverAfterClick();

            // If both power-ups are armed, the doubling one is used and the hammer is not.
            if (ResourceManager.Instance.X2PowerUp.IsUse)
            {
                X2PowerUp();
            }
            else if (ResourceManager.Instance.HammerPowerUp.IsUse)
            {
                HammerPowerUp();
            }
            else
            {
                _drag = true;
                // An empty chain starts with this cell. Otherwise this cell is added only if it is
                // orthogonally next to the last taken cell and has the same number, with both
                // matchable. Example: last taken (2,3) holding 8, this (2,4) holding 8 is taken;
                // (3,4) is diagonal and is not.
                if (IsAvailableToMatch)
                {
                    var lastTakenItemOrNull = _gridInputEvents.LastTakenItemOrNull();
                    if (lastTakenItemOrNull == null)
                    {
                        _gridInputEvents.TakeItem(this);
                    }
                    else
                    if (CheckNeighborhood(lastTakenItemOrNull))
                    {
                        if (CheckSimilar(lastTakenItemOrNull))
                            _gridInputEvents.TakeItem(this);
                    }
                }
            }
        }

        private void X2PowerUp()
        {
            _gridInputEvents.X2PowerUp(this);
        }

        private void HammerPowerUp()
        {
            _gridInputEvents.HammerPowerUp(this);
        }

        public void GridItemMouseEnter()
        {
            if (_gameManagerEvents.GetGameState() != GameState.Playing && _gameManagerEvents.GetGameState() != GameState.Tutorial)
                return;
            if (isShuffle)
                return;

            if (_gridInputEvents.IsBlockInput())
                return;

            // Entering a cell that is already dragged, while items are taken, hands it to
            // PlaceAllItemsTo; the next check then stops.
            if (_gridInputEvents.TakenItemsSize() != 0 && _drag)
                _gridInputEvents.PlaceAllItemsTo(this);

            if (_drag)
                return;

            var lastTakenItemOrNull = _gridInputEvents.LastTakenItemOrNull();
            var firstTakenGameObject = _gridInputEvents.FirstTakenGameObject();
            if (lastTakenItemOrNull)
            {
                if (CheckNeighborhood(lastTakenItemOrNull))
                {
                    // The adjacent cell is compared with the first taken item, so every chain cell
                    // shares the first cell's number.
                    if (CheckSimilar(firstTakenGameObject) && _gridInputEvents.TakenItemsSize() != 0 && !_drag)
                        TakeItem();
                }
                else
                {
                    // For a non-adjacent cell in the same column or row as the last taken one,
                    // each direction block runs two passes. The first checks every cell from the
                    // last taken one through this one and aborts if any differs from the first
                    // taken item or is already dragged (other than the last taken one). The second
                    // then takes every cell after the last taken one. Example: last (2,1), this
                    // (2,4): y = 1..4 are checked, y = 2, 3, 4 are taken. A cell sharing neither
                    // row nor column does nothing.
                    if (CheckSimilar(lastTakenItemOrNull))
                    {
                        if (lastTakenItemOrNull.GridPositionIntVector2.x == GridPositionIntVector2.x)
                            if (lastTakenItemOrNull.GridPositionIntVector2.y < GridPositionIntVector2.y)
                            {
                                for (int i = lastTakenItemOrNull.GridPositionIntVector2.y; i <= GridPositionIntVector2.y; i++)
                                {
                                    if (!CheckSimilar(grid.GridItems[GridPositionIntVector2.x, i],
                                        firstTakenGameObject))
                                        return;
                                    if (grid.GridItems[GridPositionIntVector2.x, i].Drag)
                                    {
                                        if (grid.GridItems[GridPositionIntVector2.x, i] != lastTakenItemOrNull)
                                            return;
                                    }
                                }
                                // Starts one past the last taken cell, which is already in the
                                // chain.
                                for (int i = lastTakenItemOrNull.GridPositionIntVector2.y + 1; i <= GridPositionIntVector2.y; i++)
                                {
                                    TakeItemIfSimilar(grid.GridItems[GridPositionIntVector2.x, i], firstTakenGameObject);
                                }
                            }
                        if (lastTakenItemOrNull.GridPositionIntVector2.x == GridPositionIntVector2.x)
                            if (lastTakenItemOrNull.GridPositionIntVector2.y > GridPositionIntVector2.y)
                            {
                                for (int i = lastTakenItemOrNull.GridPositionIntVector2.y; i >= GridPositionIntVector2.y; i--)
                                {
                                    if (!CheckSimilar(grid.GridItems[GridPositionIntVector2.x, i],
                                        firstTakenGameObject))
                                        return;
                                    if (grid.GridItems[GridPositionIntVector2.x, i].Drag)
                                    {
                                        if (grid.GridItems[GridPositionIntVector2.x, i] != lastTakenItemOrNull)
                                            return;
                                    }
                                }
                                for (int i = lastTakenItemOrNull.GridPositionIntVector2.y - 1; i >= GridPositionIntVector2.y; i--)
                                {
                                    TakeItemIfSimilar(grid.GridItems[GridPositionIntVector2.x, i], firstTakenGameObject);
                                }
                            }
                        if (lastTakenItemOrNull.GridPositionIntVector2.y == GridPositionIntVector2.y)
                            if (lastTakenItemOrNull.GridPositionIntVector2.x > GridPositionIntVector2.x)
                            {
                                for (int i = lastTakenItemOrNull.GridPositionIntVector2.x; i >= GridPositionIntVector2.x; i--)
                                {
                                    if (!CheckSimilar(grid.GridItems[i, GridPositionIntVector2.y], firstTakenGameObject))
                                        return;
                                    if (grid.GridItems[i, GridPositionIntVector2.y].Drag)
                                    {
                                        if (grid.GridItems[i, GridPositionIntVector2.y] != lastTakenItemOrNull)
                                            return;
                                    }
                                }
                                for (int i = lastTakenItemOrNull.GridPositionIntVector2.x - 1; i >= GridPositionIntVector2.x; i--)
                                {
                                    TakeItemIfSimilar(grid.GridItems[i, GridPositionIntVector2.y], firstTakenGameObject);
                                }
                            }
                        if (lastTakenItemOrNull.GridPositionIntVector2.y == GridPositionIntVector2.y)
                            if (lastTakenItemOrNull.GridPositionIntVector2.x < GridPositionIntVector2.x)
                            {
                                for (int i = lastTakenItemOrNull.GetComponent<GridItem>().GridPositionIntVector2.x; i <= GridPositionIntVector2.x; i++)
                                {
                                    if (!CheckSimilar(grid.GridItems[i, GridPositionIntVector2.y], firstTakenGameObject))
                                        return;
                                    if (grid.GridItems[i, GridPositionIntVector2.y].Drag)
                                    {
                                        if (grid.GridItems[i, GridPositionIntVector2.y] != lastTakenItemOrNull)
                                            return;
                                    }
                                }
                                for (int i = lastTakenItemOrNull.GridPositionIntVector2.x + 1; i <= GridPositionIntVector2.x; i++)
                                {
                                    TakeItemIfSimilar(grid.GridItems[i, GridPositionIntVector2.y], firstTakenGameObject);
                                }
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Registers this cell and marks it dragged, so later mouse-enter events do not take it
        /// again. Unmatchable cells are skipped without effect.
        /// </summary>
        public void TakeItem()
        {
            if (IsAvailableToMatch)
            {
                _gridInputEvents.TakeItem(this);
                _drag = true;
            }
        }

        /// <summary>
        /// Compares the candidate with the reference item passed in, the first taken item at its
        /// call sites, not with this cell. Returns whether the candidate was taken.
        /// </summary>
        public bool TakeItemIfSimilar(GridItem gridItemGameObject, GridItem gridItemGameObjectSimilar)
        {
            if (CheckSimilar(gridItemGameObject, gridItemGameObjectSimilar))
            {
                gridItemGameObject.TakeItem();
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for orthogonal neighbours: same column one row apart, or same row one column
        /// apart. Items at the same world position return false first. Example: (3,3) and (3,4) are
        /// neighbours; (3,3) and (4,4) are not.
        /// </summary>
        private bool CheckNeighborhood(GridItem neighborhoodGridItem)
        {
            if (gameObject.transform.position == neighborhoodGridItem.transform.position)
                return false;
            if (neighborhoodGridItem)
            {
                if (Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.x - GridPositionIntVector2.x) == 0 &&
                    Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.y - GridPositionIntVector2.y) <= 1
                    ||
                    Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.x - GridPositionIntVector2.x) <= 1 &&
                    Mathf.Abs(neighborhoodGridItem.GridPositionIntVector2.y - GridPositionIntVector2.y) <= 0)
                    return true;
            }

            return false;
        }

        private bool CheckSimilar(GridItem neighborhoodGridItem)
        {
            // Similar means same number, with both this cell and the other matchable.
            if (neighborhoodGridItem.Number == Number && neighborhoodGridItem.IsAvailableToMatch && IsAvailableToMatch)
            {
                return true;
            }
            return false;
        }
        private bool CheckSimilar(GridItem neighborhoodGridItem, GridItem neighborhoodGridItemSimilar)
        {
            // Same test applied to two other cells, leaving this one out.
            if (neighborhoodGridItem.Number == neighborhoodGridItemSimilar.Number && neighborhoodGridItem.IsAvailableToMatch && neighborhoodGridItemSimilar.IsAvailableToMatch)
            {
                return true;
            }

            return false;
        }

        public void SetAvailableToX2PowerUp(bool isAvailable)
        {
            // Unavailable cells show the not-available marker and ignore presses in
            // GridItemMouseDown.
            isAvailableToX2PowerUp = isAvailable;
            _notAvailableGameObject.gameObject.SetActive(!isAvailable);
        }

        private void OnMouseUp()
        {
            // Ends this cell's drag flag when the button is released after a press on its
            // collider.
            _drag = false;
        }

        public void GenerateRandomRoundColor()
        {
        }

        private void UpdateCurrentColor()
        {
            // Colors the text and each graphic from the current skin's template for this number.
            // graphics[i] uses GraphicColors[i], so the template needs at least as many entries as
            // graphics.
            var template = gameSkins.CurrentSkin.GetTemplateItem(Number);
            numberText.color = template.TextColor;

            for(int i = 0; i < graphics.Length; i++)
            {
                graphics[i].color = template.GraphicColors[i].Color;
            }
        }

        public void RemoveItem(GameObject moveToGameObject)
        {
            // Removal empties the cell through the Number setter.
            Number = 0;
        }

        public void ConvertToNext()
        {
            grid.ConvertItem(this);
        }
        public void ConvertToNext(int number)
        {
            // Number is set before ConvertItem, so the grid sees the new value.
            Number = number;
            grid.ConvertItem(this);
        }

        /// <summary>
        /// Only sequences still playing are killed; absent or finished ones are left alone.
        /// </summary>
        public void KillTweens()
        {
            if(FadeFromSpawnSequence != null && FadeFromSpawnSequence.IsPlaying())
            {
                FadeFromSpawnSequence.Kill();
            }
            if(FadeToSequence != null && FadeToSequence.IsPlaying())
            {
                FadeToSequence.Kill();
            }
        }
    }
}
