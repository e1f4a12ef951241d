/*
 * Drives the game's flow. At startup it picks the first-run tutorial, the menu or the startup
 * animation, then runs rounds on the grid, ends them and may offer a revive. Every state change
 * goes through SetGameState, which ignores calls within 0.2 s of the last accepted one and raises
 * OnChangeGameState. It also records the state in gsQueue, a newest-first history read back by
 * ChangePrevGameState, BackStateLoader and EndTutorial. Timed modes run one countdown coroutine,
 * started on the first match; move modes spend one move per match. GameOver captures a screenshot
 * before the end animation and the final state.
 */
#region

using System;
using System.Collections;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using net.priririx.lines2k;
using UnityEngine;

#endregion

namespace Assets.Scripts.Synonia
{
    /// <summary>
    ///     Главный класс проекта
    /// </summary>
    public class GameManager : MonoBehaviour, IGameManagerEvents
    {
        #region Members

        /// <summary>
        /// Основное поле игры
        /// </summary>
        [SerializeField] 
        private Grid.Grid gameGrid;

        /// <summary>
        /// Класс матчей на игровом поле
        /// </summary>
        [SerializeField]
        private GridMatch gameGridMatch;

        [SerializeField]
        private StartupManager startupManager;

        [SerializeField]
        GameObject _scoreSystemGameObject;

        [SerializeField]
        GameObject _tutorialGameObject;

        [SerializeField]
        GameObject _tutorialUIGameObject;

        [SerializeField]
        GameObject _gameUIGameObject;

        [SerializeField]
        GameObject _mobileManagerGameObject;

        [SerializeField]
        GameObject _scorePanelGameObject;

        [SerializeField]
        GameObject _starsSystemGameObject;

        [SerializeField]
        GameObject _dialogsPanelGameObject;

        [SerializeField]
        GameObject _gridAnimationGameObject;

        [SerializeField]
        GameObject _gameplayGameObject;

        [SerializeField]
        GameObject _helpSystemGameObject;

        [SerializeField]
        Purchaser purchaser;

        [SerializeField]
        SoundManager soundManager;
        
        /// <summary>
        /// Cached in Awake, so it is set before Start and every later handler uses it.
        /// </summary>
        private ResourceManager rm;
        private GameState gameState;

        /// <summary>
        /// Guard for GameOver: once set, further GameOver calls return at once, so a timer expiry
        /// and a last move cannot both end the round.
        /// </summary>
        private bool isGameOver;

        /// <summary>
        /// Starts at -1 so the first SetGameState passes the 0.2 s gate even at time zero, since -1
        /// + 0.2 is below any Time.time.
        /// </summary>
        private float lastChangeStateTime = -1;

        /// <summary>
        /// State history, newest at index 0, index 1 the state before it. Created with 7 slots in
        /// Start, before InitGame can call SetGameState.
        /// </summary>
        private GameState[] gsQueue;

        /// <summary>
        /// Handle to the one running countdown; null means none. Every stop sets it back to null so
        /// GameGrid_OnItemMatched can start a fresh one.
        /// </summary>
        private Coroutine countdownModeCoroutine;

        /// <summary>
        /// Set by the publishing service's music events. While true, the countdown loop still waits
        /// each second but neither decrements the timer nor touches the tic-tac sound, so the clock
        /// holds.
        /// </summary>
        private bool isDisableMusic;
        #endregion

        #region Events
        public event Action<GameState> OnChangeGameState;
        public event Action OnLaunchAfterAnim;
        public event Action OnRestartGame;        
        public event Action OnReviveGame;

        /// <summary>
        /// Raised at the start of each countdown coroutine, including the one restarted after the
        /// welcome-back popup.
        /// </summary>
        public event Action OnStartCountdownTimer;
        #endregion

        #region Public Properties

        public bool IsGameOver
        {
            get { return isGameOver; }
        }

        public bool IsSelectedNewSkin { get; internal set; }

        /// <summary>
        /// Static, so the last game-over capture is shared across instances. CreateScreenshot
        /// destroys the previous texture before replacing it.
        /// </summary>
        public static Texture2D CurrTextureScreenshot;
        #endregion

        private void Awake()
        {
            Input.multiTouchEnabled = false;
            Application.targetFrameRate = 60;

            rm = ResourceManager.Instance;
        }

        private void Start()
        {
            // Must exist before InitGame, since the menu and tutorial paths both reach
            // AddToQueueGameProccess.
            gsQueue = new GameState[7];

            InitGame();

            PublishingService.Instance.OnEnableMusic += PublishingService_OnEnableMusic;
            PublishingService.Instance.OnDisableMusic += PublishingService_OnDisableMusic;
        }

        private void InitGame()
        {
            // A StartCount of 0 marks a first launch, which goes straight to the tutorial. Its
            // first increment happens in EndTutorial, not here.
            if (rm.StartCount == 0)
            {
                _gameplayGameObject.SetActive(true);

                StartTutorial(false);
            }
            else
            {
                // A saved finished game opens on the menu; an unfinished one plays the startup
                // animation.
                if (ResourceManager.Instance.IsFinishedGame == true)
                {
                    _gameplayGameObject.SetActive(true);
                    
                    _helpSystemGameObject.SetActive(true);
                    gameGrid.gameObject.SetActive(true);

                    isGameOver = false;
                    ResourceManager.Instance.IsAlreadyRevive = false;

                    //setting game state
                    SetGameState(GameState.Menu);

                    startupManager.ShowUI();
                }
                else
                {
                    startupManager.AnimStartup();
                }                                              
            }            

            // Only counts launches after the first: a count of 1 becomes 2, while 0 is left for
            // EndTutorial.
            if (rm.StartCount > 0)
                rm.StartCount++;
        }

        /// <summary>
        /// Same steps as the finished-game branch of InitGame.
        /// </summary>
        public void ResetToMainMenu()
        {
            _gameplayGameObject.SetActive(true);

            _helpSystemGameObject.SetActive(true);
            gameGrid.gameObject.SetActive(true);

            isGameOver = false;
            ResourceManager.Instance.IsAlreadyRevive = false;            

            //setting game state
            SetGameState(GameState.Menu);

            startupManager.ShowUI();
        }

        private void OnEnable()
        {
            gameGrid.OnItemMatched += GameGrid_OnItemMatched;
            GameServicesIntegration.Instance.OnAuthCompleted += GameServices_OnAuthCompleted;
        }

        private void PublishingService_OnEnableMusic()
        {
            isDisableMusic = false;
        }

        private void PublishingService_OnDisableMusic()
        {
            isDisableMusic = true;
            if (rm.CurrentGameMode == GameMode.sec60 || rm.CurrentGameMode == GameMode.sec120)
                soundManager.StopTicTac();
        }

        private void OnDisable()
        {
            // Both checks let teardown proceed when the grid or the services singleton is already
            // gone.
            if (gameGrid != null)
            {
                gameGrid.OnItemMatched -= GameGrid_OnItemMatched;
            }

            if (!GameServicesIntegration.IsNull)
            {
                GameServicesIntegration.Instance.OnAuthCompleted -= GameServices_OnAuthCompleted;
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// OnLaunchAfterAnim fires at once, while the grid loads only after 2 s, once any leftover
        /// countdown is stopped.
        /// </summary>
        public void LaunchGameAfterAnimLogo()
        {   
            _gameplayGameObject.SetActive(true);
            _helpSystemGameObject.SetActive(true);
            gameGrid.gameObject.SetActive(true);

            isGameOver = false;

            DOVirtual.DelayedCall(2f, () => {
                soundManager.StopTicTac();
                if (countdownModeCoroutine != null)
                {
                    StopCoroutine(countdownModeCoroutine);
                    countdownModeCoroutine = null;
                }
                gameGrid.Load(GetGridSize(rm.CurrentGameMode), GetGridPadding(rm.CurrentGameMode));
            });

            if (OnLaunchAfterAnim != null)
                OnLaunchAfterAnim();

            GameAnalytics.Instance.TrackNewPlayStart(ResourceManager.Instance.CurrentGameMode);
            DeltaDNAAnalytics.Instance.TrackGameplayStart(ResourceManager.Instance.CurrentGameMode, false);
        }

        public void Restart()
        {
            ResourceManager.Instance.IsFinishedGame = false;
            isGameOver = false;

            _helpSystemGameObject.SetActive(true);

            soundManager.StopTicTac();
            if (countdownModeCoroutine != null)
            {
                StopCoroutine(countdownModeCoroutine);
                countdownModeCoroutine = null;
            }

            // Only the chosen mode's budget is reset: 60 or 120 seconds, or 30 or 60 moves. The
            // countdown itself is not started here but by the first match in
            // GameGrid_OnItemMatched.
            switch (rm.CurrentGameMode)
            {
                case GameMode.sec60:
                    rm.CountdownModeTimer = 60;
                    break;

                case GameMode.sec120:
                    rm.CountdownModeTimer = 120;
                    break;

                case GameMode.moves30:
                    rm.CountMoves = 30;
                    break;

                case GameMode.moves60:
                    rm.CountMoves = 60;
                    break;
            }

            gameGrid.GenerateStartField(GetGridSize(rm.CurrentGameMode), GetGridPadding(rm.CurrentGameMode));

            //setting game state
            SetGameState(GameState.Play);

            rm.CurrentScore = 0;

            ResourceManager.Instance.IsAlreadyRevive = false;

            if (OnRestartGame != null)
                OnRestartGame();

            rm.Undo.ResetCount();
            rm.Mission.ResetProgressAfterRestartGame();

            GameAnalytics.Instance.TrackNewPlayStart(ResourceManager.Instance.CurrentGameMode);
            DeltaDNAAnalytics.Instance.TrackGameplayStart(ResourceManager.Instance.CurrentGameMode, true);
        }

        public void Revive()
        {
            // Move modes get 5 more moves; other modes keep their counters. Setting
            // IsAlreadyRevive stops GameOver from offering a second revive.
            switch (rm.CurrentGameMode)
            {
                case GameMode.moves30:
                    rm.CountMoves = 5;
                    break;

                case GameMode.moves60:
                    rm.CountMoves = 5;
                    break;
            }

            ResourceManager.Instance.IsAlreadyRevive = true;
            isGameOver = false;

            //setting game state
            SetGameState(GameState.Play);

            gameGrid.ShuffleElements();

            if (OnReviveGame != null)
                OnReviveGame();
        }

        public void ContinueGameAfterNoMoreMoves()
        {
            isGameOver = false;

            //setting game state
            SetGameState(GameState.Play);
        }

        public void Refresh()
        {
            // Switching off and on re-runs the help system's OnDisable and OnEnable handlers
            // before the field is rebuilt.
            _helpSystemGameObject.SetActive(false);
            _helpSystemGameObject.SetActive(true);
            gameGrid.RefreshField(GetGridSize(rm.CurrentGameMode), GetGridPadding(rm.CurrentGameMode));
        }

        public void GameOver()
        {
            if (isGameOver)
                return;
            isGameOver = true;
            _helpSystemGameObject.SetActive(false);

            // Timed and move modes go straight to GameOverAfterNoMoreMoves 2.5 s after the end
            // animation. Only the other modes can reach the Revive state.
            if (rm.CurrentGameMode == GameMode.sec60 || rm.CurrentGameMode == GameMode.sec120)
            {
                soundManager.StopTicTac();
                if (countdownModeCoroutine != null)
                {
                    StopCoroutine(countdownModeCoroutine);
                    countdownModeCoroutine = null;
                }

                StartCoroutine(CreateScreenshot(() => {
                    gameGrid.GameOverAnimation();

                    DOVirtual.DelayedCall(2.5f, () => {
                        GameOverAfterNoMoreMoves();
                    });
                }));
            }
            else if (rm.CurrentGameMode == GameMode.moves30 || rm.CurrentGameMode == GameMode.moves60)
            {
                StartCoroutine(CreateScreenshot(() => {
                    gameGrid.GameOverAnimation();

                    DOVirtual.DelayedCall(2.5f, () => {
                        GameOverAfterNoMoreMoves();
                    });
                }));
            }
            else
            {
                StartCoroutine(CreateScreenshot(() => {
                    gameGrid.GameOverAnimation();

                    DOVirtual.DelayedCall(2.5f, () => {
                        // A revive is offered once per round, only while a rewarded video is
                        // ready; otherwise the round moves to NoMoreMoves.
                        if (!ResourceManager.Instance.IsAlreadyRevive && PublishingService.Instance.IsRewardedVideoReady())
                        {
                            SetGameState(GameState.Revive);
                            ResourceManager.Instance.IsAlreadyRevive = true;

                            GameAnalytics.Instance.TrackRVImpression("REVIVE");
                        }
                        else
                        {
                            SetGameState(GameState.NoMoreMoves);
                        }
                    });
                }));
            }
        }

        IEnumerator CreateScreenshot(Action callback = null)
        {
            // The 0.4 s wait lets the board settle. Waiting for end of frame makes ReadPixels read
            // the fully rendered screen.
            yield return new WaitForSeconds(0.4f);
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;

            if (CurrTextureScreenshot != null) Destroy(CurrTextureScreenshot);
            CurrTextureScreenshot = new UnityEngine.Texture2D(width, height, TextureFormat.RGB24, false);
            CurrTextureScreenshot.ReadPixels(new UnityEngine.Rect(0, 0, width, height), 0, 0);
            CurrTextureScreenshot.Apply();

            // The callback runs only after capture, so the screenshot shows the board before the
            // game-over animation starts.
            if (callback != null)
                callback();
        }

        public void GameOverAfterNoMoreMoves()
        {
            int powerUpUseCount = ResourceManager.Instance.X2PowerUp.CountUse + 
                ResourceManager.Instance.HammerPowerUp.CountUse + 
                ResourceManager.Instance.ShufflePowerUp.CountUse;
            GameAnalytics.Instance.TrackNewPlayFinished(ResourceManager.Instance.CurrentGameMode, 
                gameGridMatch.CurrMaxElement, 
                powerUpUseCount, 
                ResourceManager.Instance.Undo.TotalCountUsed);
            DeltaDNAAnalytics.Instance.TrackGameplayFailed(ResourceManager.Instance.CurrentGameMode);
            rm.Mission.ResetProgressAfterRestartGame();

            isGameOver = true;
            // Marking the game finished makes the next launch open on the menu through InitGame.
            ResourceManager.Instance.IsFinishedGame = true;

            GameServicesIntegration.Instance.ReportScore();

            // The GameOver state is set only inside the interstitial callback, after the ad step
            // completes.
            PublishingService.Instance.ShowSceneTransitionInterstitial(() => {
                SetGameState(GameState.GameOver);
                GameAnalytics.Instance.TrackInterstitial();
            });
        }        

        public void SetGameState(GameState gameState)
        {
            // Calls within 0.2 s of the last accepted change are dropped silently. With the last
            // change at 10.0, a call at 10.15 is ignored and one at 10.25 is applied. An accepted
            // call records and announces the state even if it equals the current one.
            if (lastChangeStateTime + 0.2f < Time.time)
            {
                AddToQueueGameProccess(gameState);

                this.gameState = gameState;
                if (OnChangeGameState != null)
                    OnChangeGameState(this.gameState);

                lastChangeStateTime = Time.time;
            }
        }

        public GameState GetGameState()
        {
            return gameState;
        }

        private void AddToQueueGameProccess(GameState gameState)
        {
            // Entering Play wipes the history: all 7 slots become Play, and the head check below
            // then pushes nothing.
            if (gameState == GameState.Play)
            {
                for (int i = 0; i < gsQueue.Length; i++)
                {
                    gsQueue[i] = GameState.Play;
                }
            }

            // Other states are pushed only when they differ from the head. From [Play ×7], Menu
            // gives [Menu, Play, …]; a second Menu changes nothing.
            if (gsQueue[0] != gameState)
            {
                for (int i = gsQueue.Length - 1; i >= 1; i--)
                {
                    gsQueue[i] = gsQueue[i - 1];
                }
                gsQueue[0] = gameState;
            }
        }

        /// <summary>
        /// The current state sits at index 0 and the previous one at index 1; shifting left by two
        /// drops both, so the SetGameState below pushes the previous state back to index 0 with the
        /// older history behind it. The Tutorial state cannot be left this way, nor can any state
        /// within 0.2 s of the last change, which SetGameState would drop.
        /// </summary>
        public void ChangePrevGameState()
        {
            if (GetGameState() == GameState.Tutorial || lastChangeStateTime + 0.2f >= Time.time)
                return;

            GameState gs = GetPrevGameState();
            // Slots 0 to 4 take the entries two places further back; slots 5 and 6 keep their old
            // values.
            for (int i = 0; i < gsQueue.Length - 2; ++i)
            {
                gsQueue[i] = gsQueue[i + 2];
            }
            SetGameState(gs);
        }

        /// <summary>
        /// Re-applies the head state: OnChangeGameState fires again, the history is unchanged, and
        /// the 0.2 s gate still applies.
        /// </summary>
        public void BackStateLoader()
        {
            GameState gs = gsQueue[0];
            SetGameState(gs);
        }

        public GameState GetPrevGameState()
        {
            return gsQueue[1];
        }

        public void StartTutorial(bool haveCloseButton)
        {
            _helpSystemGameObject.SetActive(false);

            // Pushed onto the history, so EndTutorial can read the states from before the
            // tutorial.
            SetGameState(GameState.Tutorial);
            //setting visibility
            _gameUIGameObject.SetActive(false);
            gameGrid.gameObject.SetActive(false);
            _tutorialGameObject.SetActive(true);
            _tutorialUIGameObject.SetActive(true);

            _tutorialGameObject.GetComponent<TutorialManager>().StartTutorial(haveCloseButton);
        }

        public void EndTutorial()
        {
            // Reaching exactly 1 marks the end of the first-run tutorial.
            ResourceManager.Instance.StartCount += 1;
            PlayerPrefs.Save();

            _helpSystemGameObject.SetActive(true);

            _gameUIGameObject.SetActive(true);
            gameGrid.gameObject.SetActive(true);

            if (ResourceManager.Instance.StartCount == 1)
            {
                Restart();

                startupManager.AnimShowUI();

                // Restart has just set Play in this frame, so the 0.2 s gate drops this call and
                // Play from Restart stands.
                SetGameState(GameState.Play);                                  
            }
            else
            {
                startupManager.GenerateUiStartPositions();

                startupManager.ShowUI();

                // If the history is still [Tutorial, X, Y, …], this reads Y, two entries back.
                // GameOver or Menu there returns to the menu; anything else resumes play on a
                // refreshed field.
                if (gsQueue[2] == GameState.GameOver || gsQueue[2] == GameState.Menu)
                {
                    _gameplayGameObject.SetActive(true);

                    _helpSystemGameObject.SetActive(true);
                    gameGrid.gameObject.SetActive(true);

                    isGameOver = false;

                    SetGameState(GameState.Menu);
                }
                else
                {
                    SetGameState(GameState.Play);
                    gameGrid.RefreshField(GetGridSize(rm.CurrentGameMode), GetGridPadding(rm.CurrentGameMode));
                }
            }

            _tutorialGameObject.SetActive(false);
            _tutorialUIGameObject.SetActive(false);
        }

        private IEnumerator CountdownModeTimer()
        {
            if (OnStartCountdownTimer != null)
                OnStartCountdownTimer();

            // Checked every second. Decrementing from 10 to 9 starts the tic-tac, which plays
            // through 1. Reaching 0 stops it, ends the loop and calls GameOver.
            while (ResourceManager.Instance.CountdownModeTimer > 0)
            {
                yield return new WaitForSeconds(1f);

                if (!isDisableMusic)
                {
                    // Outside Play, such as a pause, the second is not counted and the tic-tac is
                    // stopped.
                    if (GetGameState() == GameState.Play)
                    {
                        ResourceManager.Instance.CountdownModeTimer -= 1;
                        if (ResourceManager.Instance.CountdownModeTimer < 10 && ResourceManager.Instance.CountdownModeTimer > 0)
                        {
                            soundManager.PlayTicTac();
                        }                            
                        else
                            soundManager.StopTicTac();
                    }
                    else
                        soundManager.StopTicTac();
                }
            }
            GameOver();
        }

        public void OnShowWelcomeBackPopup()
        {
            soundManager.StopTicTac();
            if (countdownModeCoroutine != null)
            {
                StopCoroutine(countdownModeCoroutine);
                countdownModeCoroutine = null;
            }            
        }

        public void OnContinueAfterWelcomeBack()
        {
            soundManager.StopTicTac();
            if (countdownModeCoroutine != null)
            {
                StopCoroutine(countdownModeCoroutine);
                countdownModeCoroutine = null;
            }
            
            switch (rm.CurrentGameMode)
            {
                case GameMode.sec60:
                    // A fresh coroutine continues from the remaining CountdownModeTimer, which is
                    // not reset here.
                    countdownModeCoroutine = StartCoroutine(CountdownModeTimer());
                    break;

                case GameMode.sec120:
                    countdownModeCoroutine = StartCoroutine(CountdownModeTimer());
                    break;
            }            
        }

        private Vector2 GetGridPadding(GameMode mode)
        {
            // 5×5 padding; it is also the default for timed and move modes.
            Vector2 result = new Vector2(-6f, -8f);
            switch (mode)
            {
                case GameMode.m3x3:
                    result = new Vector2(-3f, -4.5f);
                    break;

                case GameMode.m4x4:
                    result = new Vector2(-4.5f, -6f);
                    break;
            }
            return result;
        }

        private Assets.Base.IntVector2 GetGridSize(GameMode mode)
        {
            Assets.Base.IntVector2 gridSize = new Assets.Base.IntVector2(5, 5);
            // The size is chosen from ResourceManager.Instance.CurrentGameMode rather than mode.
            // Every call here passes rm.CurrentGameMode, so the two agree.
            switch (ResourceManager.Instance.CurrentGameMode)
            {
                case GameMode.m3x3:
                    gridSize = new Assets.Base.IntVector2(3, 3);
                    break;

                case GameMode.m4x4:
                    gridSize = new Assets.Base.IntVector2(4, 4);
                    break;
            }
            return gridSize;
        }        

        private void GameGrid_OnItemMatched()
        {
            if (rm.CurrentGameMode == GameMode.sec60 || rm.CurrentGameMode == GameMode.sec120)
            {
                if (!isGameOver)
                {
                    // In timed modes the clock starts on the first match of a round, and only if
                    // no countdown is already running.
                    if (countdownModeCoroutine == null)
                        countdownModeCoroutine = StartCoroutine(CountdownModeTimer());
                }
            }
            
            if (rm.CurrentGameMode == GameMode.moves30 || rm.CurrentGameMode == GameMode.moves60)
            {
                // Each match spends one move, floored at 0. With 30 moves the 30th match reaches 0
                // and ends the round; later matches at 0 hit GameOver's guard.
                if (rm.CountMoves > 0)
                    rm.CountMoves--;

                if (rm.CountMoves == 0)
                {
                    GameOver();
                }
            }
        }

        /// <summary>
        /// Reports the round as abandoned and submits the score; the state change back to the menu
        /// is left to the caller.
        /// </summary>
        public void OnToMainMenuFromPause()
        {
            int powerUpUseCount = rm.X2PowerUp.CountUse + 
                rm.HammerPowerUp.CountUse + 
                rm.ShufflePowerUp.CountUse;
            GameAnalytics.Instance.TrackNewPlayFinished(ResourceManager.Instance.CurrentGameMode, 
                gameGridMatch.CurrMaxElement, 
                powerUpUseCount, 
                rm.Undo.TotalCountUsed);
            DeltaDNAAnalytics.Instance.TrackGameplayAbandoned(ResourceManager.Instance.CurrentGameMode);
            rm.Mission.ResetProgressAfterRestartGame();

            GameServicesIntegration.Instance.ReportScore();
        }

        private void GameServices_OnAuthCompleted(bool isSuccess)
        {
            if (isSuccess)
            {
                // Purchasing is set up again only after a successful sign-in.
                purchaser.ReinitializePurchasing();
            }
        }
    }
}
