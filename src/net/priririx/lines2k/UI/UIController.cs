/*
 * Drives the game's popups and windows from the game manager's state changes and from player
 * input. GameManager_OnChangeGameState decides which popups close and which open for each state.
 * The Escape key closes the topmost overlay popup, or runs a back action that depends on the
 * current state. The show and hide helpers slide a popup between y=1000 and 0 over 0.4 s while
 * fading its backdrop image. The game-state popups share one backdrop, bgFade; the message,
 * welcome-back, reached-star and shop-stars popups each have their own. Button handlers often wait
 * for an interstitial callback before they change state, and a few flags are kept in PlayerPrefs
 * so that popups can reappear after a relaunch.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PririRix.Lang;
using Assets.Scripts.Synonia.Grid;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia;

namespace net.priririx.lines2k.UI
{
	public class UIController : MonoBehaviour
	{
		/// <summary>
		/// PlayerPrefs key set to 1 when the reached-star popup is shown and reset to 0 when it is
		/// hidden. GameManager_OnLaunchGame reads it so a popup that was still open can be shown
		/// again after a relaunch.
		/// </summary>
		private const string REACHED_STAR_POPUP_STATUS = "REACHED_STAR_POPUP_STATUS";
		/// <summary>
		/// PlayerPrefs key read as a bool (1 means true) and passed as the second argument of
		/// reachedStarPopup.UpdateValues on relaunch. In this class it is only ever reset to 0, in
		/// AnimHideReachedStarPopup.
		/// </summary>
		private const string REACHED_STAR_POPUP_RWD = "REACHED_STAR_POPUP_RWD";
		/// <summary>
		/// PlayerPrefs key that defaults to 1. ClickWelcomeBackContinue sets it to 0 the first time
		/// it reaches the missions branch, so that branch can open the missions popup only once
		/// while the stored value stays 0.
		/// </summary>
		private const string SHOW_MISSION_POPUP_AFTER_UPDATE = "SHOW_MISSION_POPUP_AFTER_UPDATE";
		
		[SerializeField] private Assets.Scripts.Synonia.Grid.Grid grid;
		[SerializeField] private GameManager gameManager;
		[SerializeField] private GridMatch gridMatch;
		[SerializeField] private SoundManager sound;
		
		[Header("UI Window")]
		
		[SerializeField]
		private UIMenu menu;
		[SerializeField]
		private UIGameModes gameModes;
		
		/// <summary>
		/// bgFade is the shared backdrop for every popup shown through AnimShowPopup. It fades in
		/// only if it is inactive, and AnimHidePopup fades it out only in Menu, MainMenu or
		/// Tutorial, so moving from one popup to another during play keeps it visible.
		/// </summary>
		[Header("UI Game State Popups")]
		
		[SerializeField]
		private Image bgFade;
		[SerializeField]
		private UIPopup pause;
		[SerializeField]
		private UISettings settings;
		[SerializeField] 
		private UIGameOver gameOver;
		[SerializeField] 
		private UISkins skins;
		[SerializeField] 
		private UIRateUs rateUs;
		[SerializeField] 
		private UINoMoreMovesPopup noMoreMoves;
		[SerializeField] 
		private UIRevive revive;
		/// <summary>
		/// Turned on and off directly, with no tween, by ShowRateUsWindow and HideRateUsWindow, on
		/// top of the shared bgFade that AnimShowPopup handles.
		/// </summary>
		[SerializeField]
		private Image bgFadeRateUs;
		[SerializeField]
		private UIGift gift;
		[SerializeField]
		private UIDailyQuest dailyQuest;
		[SerializeField]
		private UIMissions missions;

		/// <summary>
		/// The message popup has its own backdrop so it can sit above a game-state popup. Callers
		/// set its values through MessagePopupWindow before they call AnimShowMessagePopup.
		/// </summary>
		[Header("UI Message popup")]
		[SerializeField] private Image bgFadeWindowPopup;
		[SerializeField] private UIMessagePopup messagePopupWindow;
		public UIMessagePopup MessagePopupWindow
		{
			get { return messagePopupWindow;}
		}

		[Header("UI Other Popups")] 
		[SerializeField] private Image bgFadeWelcomeBackPopup;
		[SerializeField] private UIPopup welcomeBackPopup;
		/// <summary>
		/// Time.time at the moment AnimShowWelcomeBackPopup last ran.
		/// </summary>
		private float startShowWelcomeBackPopupTime;
		
		[SerializeField] private Image bgFadeReachedStarPopup;
		[SerializeField] private UIReachedStar reachedStarPopup;
		public UIReachedStar ReachedStarPopup
		{
			get { return reachedStarPopup; }
		}
		/// <summary>
		/// Time.time when the reached-star popup was last shown. AnimHideReachedStarPopup ignores
		/// hide requests until more than 1 s has passed: if it was shown at 10.0, a hide at 10.8
		/// does nothing and a hide at 11.2 goes ahead.
		/// </summary>
		private float startShowReachedStarPopupTime;
		
		[SerializeField] private Image bgFadeShopStarsPopup;
		[SerializeField] private UIShopStars shopStarsPopup;
		
		/// <summary>
		/// Kept in a field so AnimHideWelcomeBackPopup can finish a show animation that is still
		/// running before it starts the hide.
		/// </summary>
		private Sequence sqShowWelcomeBack;

		/// <summary>
		/// Timestamp of the last application pause, in the units of
		/// Helpers.GetCurrentUnixTimestamp. It is set at construction, so a resume with no earlier
		/// pause measures from the moment this object was created.
		/// </summary>
		private double tSetPaused = Helpers.GetCurrentUnixTimestamp();

		/// <summary>
		/// Stays false until the delayed launch callback runs or the game restarts.
		/// ChangeStateToPauseInGame refuses to pause until then.
		/// </summary>
		private bool isAlreadyLaunch = false;
		public bool IsAlreadyLaunch {
			get { return isAlreadyLaunch; }
		}

		/// <summary>
		/// Time.time of the last ChangeToPrevState call that was accepted, used to throttle
		/// repeated back actions.
		/// </summary>
		private float lastChangePrevState;

		/// <summary>
		/// The session-start handlers freeze game time while that content is shown and restore it
		/// once the content is hidden.
		/// </summary>
		private void Start()
		{
			PublishingService.Instance.OnSessionStartHidden += PublishingService_OnSessionStartHidden;
			PublishingService.Instance.OnSessionStartShown += PublishingService_OnSessionStartShown;
		}

		/// <summary>
		/// Subscriptions made here are removed in OnDisable. The null checks there cover references
		/// that may already be destroyed during teardown.
		/// </summary>
		void OnEnable()
		{
			gameManager.OnChangeGameState += GameManager_OnChangeGameState;
			gameManager.OnLaunchAfterAnim += GameManager_OnLaunchGame;
			gameManager.OnRestartGame += GameManager_OnRestartGame;
			gridMatch.OnMatchNewMaxElem += GridMatch_OnMatchNewMaxElem;
		}

		void OnDisable()
		{
			if (gameManager != null)
			{	
				gameManager.OnChangeGameState -= GameManager_OnChangeGameState;
				gameManager.OnLaunchAfterAnim -= GameManager_OnLaunchGame;
				gameManager.OnRestartGame -= GameManager_OnRestartGame;
			}

			if (gridMatch != null)
			{
				gridMatch.OnMatchNewMaxElem -= GridMatch_OnMatchNewMaxElem;
			}
		}		

		/// <summary>
		/// Overlay popups are checked first, in this order, and each Escape press closes only the
		/// first one found: message, shop stars, reached star, welcome back, fullscreen screenshot,
		/// then rate us. The game state decides the back action only when none of these is open.
		/// </summary>
		private void Update()
		{
			if (Input.GetKeyDown (KeyCode.Escape)) 
			{
				if (messagePopupWindow.ActiveSelf) 
				{
					HideMessagePopup();
				}
				else if (shopStarsPopup.ActiveSelf) 
				{
					AnimHideShopStarsPopup();
				} 
				else if (reachedStarPopup.ActiveSelf) 
				{
					reachedStarPopup.ClickContinue();
				}				
				else if (welcomeBackPopup.ActiveSelf) 
				{
					AnimHideWelcomeBackPopup();
				} 
				else if (gameOver.IsShowFullscreenshot) 
				{
					gameOver.HideFullScreenshot();
				} 
				else if (rateUs.ActiveSelf) 
				{
					HideRateUsWindow();	
				} 
				else 
				{
					switch (gameManager.GetGameState ()) 
					{
					case GameState.Play:
						ChangeStateToPause ();
						break;
					case GameState.Pause:
						gameManager.SetGameState (GameState.Play);
						break;
					case GameState.GameOver:
						RestartGame ();
						break;
					// Here Escape ends the game through GameOverAfterNoMoreMoves, whereas
					// ChangeToPrevState in the same state continues the game.
					case GameState.NoMoreMoves:
						if (noMoreMoves.ActiveSelf) {
							AnimHidePopup (noMoreMoves);
						}
						gameManager.GameOverAfterNoMoreMoves ();
						break;
					case GameState.Shop:
						ChangeToPrevState ();
						break;
					case GameState.Settings:
						ChangeToPrevState ();
						break;
					case GameState.Revive:
						revive.OnCloseButtonClicked ();
						break;
					case GameState.Gift:
						ChangeToPrevState ();
						break;
					case GameState.DailyQuest:
						ChangeToPrevState ();
						break;
					case GameState.GameModes:
						ChangeToPrevState ();
						break;
					case GameState.Missions:
						ChangeToPrevState ();
						break;
					default:
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs 3.1 s after the launch animation. Unless the state is Menu, it treats the launch as
		/// a resumed session: it shows the welcome-back popup and, if the stored reached-star flag
		/// is 1, shows that popup again with the current maximum element. isAlreadyLaunch is set in
		/// every case.
		/// </summary>
		private void GameManager_OnLaunchGame()
		{
			DG.Tweening.DOVirtual.DelayedCall( 3.1f, () => 
			{
				if(gameManager.GetGameState() != GameState.Menu) 
				{
					gameManager.OnShowWelcomeBackPopup();
					AnimShowWelcomeBackPopup();

					if (PlayerPrefs.GetInt(REACHED_STAR_POPUP_STATUS, 0) == 1) 
					{
						reachedStarPopup.UpdateValues(gridMatch.CurrMaxElement, 
							PlayerPrefs.GetInt(REACHED_STAR_POPUP_RWD, 0) == 1);
						AnimShowReachedStarPopup();
					}
				}
				isAlreadyLaunch = true;
			});
		}

		/// <summary>
		/// A restart allows pausing at once, without waiting for the delayed launch callback.
		/// </summary>
		private void GameManager_OnRestartGame()
		{
			isAlreadyLaunch = true;
		}

		/// <summary>
		/// A pause records the time. A resume compares elapsed time against 300: paused at 1000 and
		/// resumed at 1350 gives 350, so MainMenu with no game over shows the welcome-back popup
		/// and GameOver resets to the main menu. Resumed at 1200 gives 200, so neither happens. The
		/// impression is tracked on every MainMenu resume, whatever the elapsed time.
		/// </summary>
		private void OnApplicationPause(bool isPaused) 
		{
			if(isPaused)
			{
				tSetPaused = Helpers.GetCurrentUnixTimestamp();
			}
			else
			{
				if (Helpers.GetCurrentUnixTimestamp () - tSetPaused >= 300) 
				{
					if (gameManager.GetGameState () == GameState.MainMenu && !gameManager.IsGameOver) 
					{
						gameManager.OnShowWelcomeBackPopup();
						AnimShowWelcomeBackPopup();

					} 
					else if (gameManager.GetGameState () == GameState.GameOver) 
					{
						gameManager.ResetToMainMenu();
					}
				}

				if (gameManager.GetGameState() == GameState.MainMenu) 
				{
					GameAnalytics.Instance.TrackIAPShopImpression ();
				}
			}
		}

		/// <summary>
		/// Each case hides the popups that do not belong to the new state and shows the one that
		/// does. The ActiveSelf guards stop a repeated event from replaying the slide on a popup
		/// that is already in place.
		/// </summary>
		private void GameManager_OnChangeGameState(GameState state)
		{
			switch (state) 
			{
				case GameState.Menu:

					if (pause.ActiveSelf) 
					{
						AnimHidePopup(pause);
					}
	
					if (gameOver.ActiveSelf) 
					{
						AnimHidePopup(gameOver);
					}

					if (gift.ActiveSelf) 
					{
						AnimHidePopup(gift);
					}

					if (settings.ActiveSelf) 
					{
						AnimHidePopup(settings);
					}

					if (skins.ActiveSelf) 
					{
						skins.SetActive(false);
					}

					if (missions.ActiveSelf) 
					{
						AnimHidePopup (missions);
					}

					// Menu swaps the windows directly, with no animation: game modes off, menu on.
					gameModes.SetActive(false);
					menu.SetActive (true);
					break;
				case GameState.Play:

					if (settings.ActiveSelf) 
					{
						AnimHidePopup(settings);
					}

					if (gift.ActiveSelf) 
					{
						AnimHidePopup(gift);
					}

					if (dailyQuest.ActiveSelf) 
					{
						AnimHidePopup(dailyQuest);
					}
						
					if (pause.ActiveSelf) 
					{
						AnimHidePopup(pause);
					}

					if (noMoreMoves.ActiveSelf) 
					{
						AnimHidePopup(noMoreMoves);
					}

					if (revive.ActiveSelf) 
					{
						AnimHidePopup(revive);
					}

					if (gameOver.ActiveSelf) 
					{
						AnimHidePopup(gameOver);
					}

					if (skins.ActiveSelf) 
					{
						skins.SetActive(false);
					}

					if (missions.ActiveSelf) 
					{
						AnimHidePopup (missions);
					}

					menu.SetActive (false);
					gameModes.SetActive(false);
					GameAnalytics.Instance.TrackIAPShopImpression ();
					break;
				case GameState.Pause:

					if (!pause.ActiveSelf) 
					{
						AnimShowPopup(pause);
					}

					if (settings.ActiveSelf) 
					{
						AnimHidePopup(settings);
					}

					if (skins.ActiveSelf)
					{
						skins.SetActive(false);
					}

					GameAnalytics.Instance.TrackIAPShopImpression ();
					break;
				case GameState.Settings:
					
					if (dailyQuest.ActiveSelf) 
					{
						AnimHidePopup(dailyQuest);
					}

					if (gift.ActiveSelf) 
					{
						AnimHidePopup(gift);
					}

					if (!settings.ActiveSelf) 
					{
						AnimShowPopup(settings);
					}

					break;
				// Tutorial deactivates pause directly instead of calling AnimHidePopup, so
				// pause.OnHidePopup is not called on this path.
				case GameState.Tutorial:
					
					pause.SetActive(false);

					if (gameOver.ActiveSelf) 
					{
						AnimHidePopup(gameOver);
					}

					if (settings.ActiveSelf) 
					{
						AnimHidePopup(settings);
					}

					menu.SetActive (false);
					break;
				case GameState.GameOver:

					if (noMoreMoves.ActiveSelf) 
					{
						AnimHidePopup(noMoreMoves);
					}

					// Skins are toggled through gameObject with no tween, so no slide or fade
					// applies to them.
					if (skins.gameObject.activeSelf) 
					{
						skins.gameObject.SetActive(false);
					}

					if (!gameOver.ActiveSelf) 
					{
						AnimShowPopup (gameOver);
					}

					if (settings.ActiveSelf) 
					{
						AnimHidePopup(settings);
					}

					if (missions.ActiveSelf) 
					{
						AnimHidePopup (missions);
					}

					GameAnalytics.Instance.TrackIAPShopImpression ();
					break;
				case GameState.Shop:

					if (!skins.gameObject.activeSelf) 
					{
						skins.gameObject.SetActive(true);
					}
					
					break;
				case GameState.NoMoreMoves:
					
					if (revive.ActiveSelf) 
					{
						AnimHidePopup(revive);
					}

					if (missions.ActiveSelf) 
					{
						AnimHidePopup (missions);
					}

					// Unlike the Pause and GameOver cases, this show has no ActiveSelf guard.
					AnimShowPopup(noMoreMoves);
					break;
				// Revive, Gift, DailyQuest and Missions only show their own popup. Closing it is
				// left to whichever state change comes next.
				case GameState.Revive:
					
					AnimShowPopup(revive);
					break;
				case GameState.Gift:

					AnimShowPopup(gift);
					break;
				case GameState.DailyQuest:

					AnimShowPopup(dailyQuest);					
					break;
				case GameState.GameModes:
					
					gameModes.SetActive(true);					
					break;
				case GameState.Missions:
					
					AnimShowPopup (missions);
					break;
				default:
					break;
			}
		}
		
		/// <summary>
		/// Shows the reached-star popup when the best cell is 512 or more outside the timed modes
		/// sec60 and sec120. For example, 512 in another mode shows it, and 256 does not. Progress
		/// is tracked from 64 upward in every mode.
		/// </summary>
		private void GridMatch_OnMatchNewMaxElem(int bestCellNum)
		{
			#region ShowReachedStarPopup 
			if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && 
				ResourceManager.Instance.CurrentGameMode != GameMode.sec120 && 
				bestCellNum >= 512) 
			{
				reachedStarPopup.UpdateValues(bestCellNum, false);
				AnimShowReachedStarPopup();
			}
			#endregion
			
			if (bestCellNum >= 64) 
			{
				GameAnalytics.Instance.TrackPlayProgress (ResourceManager.Instance.CurrentGameMode, bestCellNum);
			}
		}

		#region Animations 
		/// <summary>
		/// Alpha is reset to 0 before activation so the 0.2 s fade always starts from fully
		/// transparent.
		/// </summary>
		private void AnimShowWindow(UIWindow window)
		{
			window.CanvasGr.alpha = 0f;
			window.SetActive(true);
			window.CanvasGr.DOFade(1f, 0.2f).SetEase(Ease.OutQuart);	
		}

		/// <summary>
		/// The window is deactivated only when the fade completes, so it stays active for the 0.2 s
		/// the fade takes.
		/// </summary>
		private void AnimHideWindow(UIWindow window)
		{			
			window.CanvasGr.DOFade(0f, 0.2f).OnComplete( () => 
			{
				window.CanvasGr.alpha = 0f;
				window.SetActive(false);
			});	
		}

		/// <summary>
		/// show_fade_popup is read before anything is activated, so a backdrop already visible
		/// behind another popup is not faded in again. Both tweens are inserted at time 0, so the
		/// slide and the fade run together.
		/// </summary>
		private void AnimShowPopup(UIPopup window)
		{
			bool show_fade_popup = bgFade.gameObject.activeSelf == false;
			Sequence sqShow = DOTween.Sequence ();
			
			window.SetActive(true);
			window.OnShowPopup();
			window.RectTr.anchoredPosition = new Vector2(0f, 1000f);

			if (show_fade_popup) 
			{
				bgFade.gameObject.SetActive(true);
				sqShow.Insert(0, bgFade.DOFade(0.6f, 0.4f));
			}
			sqShow.Insert(0, window.RectTr.DOAnchorPos( new Vector2(0f, 0f), 0.4f));			
		}

		/// <summary>
		/// The state is checked once when the tween starts, to decide whether to fade bgFade, and
		/// again on completion, to decide whether to deactivate it. Each check reads the state at
		/// that moment.
		/// </summary>
		private void AnimHidePopup(UIPopup window)
		{
			Sequence sqHide = DOTween.Sequence ();
			window.RectTr.anchoredPosition = new Vector2(0f, 0f);

			if (gameManager.GetGameState() == GameState.Menu || 
				gameManager.GetGameState() == GameState.MainMenu ||
				gameManager.GetGameState() == GameState.Tutorial) 
			{
				sqHide.Insert(0, bgFade.DOFade(0f, 0.4f));
			}
			sqHide.Insert(0, window.RectTr.DOAnchorPos( new Vector2(0f, 1000f), 0.4f));			
			sqHide.OnComplete(() => 
			{
				window.OnHidePopup();
				window.SetActive(false);

				if (gameManager.GetGameState () == GameState.Menu || 
					gameManager.GetGameState () == GameState.MainMenu ||
					gameManager.GetGameState() == GameState.Tutorial) 
				{
					bgFade.gameObject.SetActive(false);
				}
			});
		}
		
		/// <summary>
		/// Follows AnimShowPopup but uses the message popup's own backdrop.
		/// </summary>
		public void AnimShowMessagePopup()
		{
			bool show_fade_popup = bgFadeWindowPopup.gameObject.activeSelf == false;
			Sequence sqShow = DOTween.Sequence ();
			
			messagePopupWindow.SetActive(true);
			messagePopupWindow.OnShowPopup();
			messagePopupWindow.RectTr.anchoredPosition = new Vector2(0f, 1000f);

			if (show_fade_popup) 
			{
				bgFadeWindowPopup.gameObject.SetActive(true);
				sqShow.Insert(0, bgFadeWindowPopup.DOFade(0.6f, 0.4f));
			}
			sqShow.Insert(0, messagePopupWindow.RectTr.DOAnchorPos( new Vector2(0f, 0f), 0.4f));			
		}

		/// <summary>
		/// Unlike AnimHidePopup, this method fades and deactivates its backdrop regardless of game
		/// state.
		/// </summary>
		public void AnimHideMessagePopup()
		{
			Sequence sqHide = DOTween.Sequence ();
			messagePopupWindow.RectTr.anchoredPosition = new Vector2(0f, 0f);
			
			sqHide.Insert(0, bgFadeWindowPopup.DOFade(0f, 0.4f));
			sqHide.Insert(0, messagePopupWindow.RectTr.DOAnchorPos( new Vector2(0f, 1000f), 0.4f));			
			sqHide.OnComplete(() => 
			{
				messagePopupWindow.OnHidePopup();
				messagePopupWindow.SetActive(false);
				bgFadeWindowPopup.gameObject.SetActive(false);
			});		
		}
		#endregion
		
		#region WelcomeBack
		/// <summary>
		/// Stores the sequence in sqShowWelcomeBack so a hide can complete it first.
		/// </summary>
		public void AnimShowWelcomeBackPopup()
		{
			startShowWelcomeBackPopupTime = Time.time;
			
			bool show_fade_popup = bgFadeWelcomeBackPopup.gameObject.activeSelf == false;
			sqShowWelcomeBack = DOTween.Sequence ();
			
			welcomeBackPopup.SetActive(true);
			welcomeBackPopup.OnShowPopup();
			welcomeBackPopup.RectTr.anchoredPosition = new Vector2(0f, 1000f);

			if (show_fade_popup) 
			{
				bgFadeWelcomeBackPopup.gameObject.SetActive(true);
				sqShowWelcomeBack.Insert(0, bgFadeWelcomeBackPopup.DOFade(0.6f, 0.4f));
			}
			sqShowWelcomeBack.Insert(0, welcomeBackPopup.RectTr.DOAnchorPos(new Vector2(0f, 0f), 0.4f));
		}

		/// <summary>
		/// Kill(true) completes the running show at its end values before the hide starts from
		/// anchored position 0.
		/// </summary>
		public void AnimHideWelcomeBackPopup()
		{
			if (sqShowWelcomeBack != null && sqShowWelcomeBack.IsPlaying()) 
			{
				sqShowWelcomeBack.Kill (true);
			}	

			Sequence sqHide = DOTween.Sequence ();
			welcomeBackPopup.RectTr.anchoredPosition = new Vector2(0f, 0f);
			
			sqHide.Insert(0, bgFadeWelcomeBackPopup.DOFade(0f, 0.4f));
			sqHide.Insert(0, welcomeBackPopup.RectTr.DOAnchorPos( new Vector2(0f, 1000f), 0.4f));
			sqHide.OnComplete(() => 
		    {
				welcomeBackPopup.OnHidePopup();
				welcomeBackPopup.SetActive(false);
				bgFadeWelcomeBackPopup.gameObject.SetActive(false);
			});	
		}

		/// <summary>
		/// The interstitial plays first, and everything else runs in its callback. If a gift is
		/// available, the state becomes Gift. Otherwise, when the first mission (Id 0) is available
		/// and the flag is still 1, the state becomes Missions outside the timed modes. The flag is
		/// cleared in timed modes too, so it is used up there without showing missions.
		/// </summary>
		public void ClickWelcomeBackContinue()
		{
			PublishingService.Instance.ShowSceneTransitionInterstitial (() => 
			{
				AnimHideWelcomeBackPopup();
				GameAnalytics.Instance.TrackInterstitial();

				gameManager.OnContinueAfterWelcomeBack();

				if (ResourceManager.Instance.Gift.IsAvailable) 
				{
					gameManager.SetGameState(GameState.Gift);
				} 
				else if (ResourceManager.Instance.Mission.IsAvailable &&
					     ResourceManager.Instance.Mission.CurrentMission.Id == 0) 
				{
					var showMission = PlayerPrefs.GetInt (SHOW_MISSION_POPUP_AFTER_UPDATE, 1) == 1 ? true : false;
					if (showMission) 
					{
						if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && 
							ResourceManager.Instance.CurrentGameMode != GameMode.sec120) 
						{
							gameManager.SetGameState(GameState.Missions);
						}
						PlayerPrefs.SetInt(SHOW_MISSION_POPUP_AFTER_UPDATE, 0);
					}
				}
			});
		}

		/// <summary>
		/// Confirm hides both popups, then after the interstitial goes to Menu and stores
		/// IsGameOver as "1" in the saved grid values, so that saved game counts as finished.
		/// Cancel hides only the message popup, leaving welcome-back open.
		/// </summary>
		public void ClickWelcomeBackStartNewGame()
		{
			messagePopupWindow.SetValues(
				UIMessagePopup.MessageType.TwoBtn, 
				LangManager.Instance.Get("YouWantToRestart"),
				new Action(() => 
				{
					AnimHideMessagePopup();
					AnimHideWelcomeBackPopup();

					PublishingService.Instance.ShowSceneTransitionInterstitial (() => 
					{
						gameManager.SetGameState(GameState.Menu);
						gameManager.OnToMainMenuFromPause();
						GameAnalytics.Instance.TrackInterstitial();
						
						// Dictionary Add throws on an existing key, so an existing entry is
						// overwritten instead.
						if (ResourceManager.Instance.GridValues_0.ContainsKey("IsGameOver")) 
						{
							ResourceManager.Instance.GridValues_0["IsGameOver"] = "1";
						} 
						else 
						{
							ResourceManager.Instance.GridValues_0.Add("IsGameOver", "1");
						}
						ResourceManager.Instance.Save();
					});
				}),
				new Action(() => 
				{
					AnimHideMessagePopup();
				})
			);

			AnimShowMessagePopup ();
		}
		#endregion
		
		#region Reached star popup
		/// <summary>
		/// Setting the flag when the popup is shown means a relaunch before it is closed shows it
		/// again.
		/// </summary>
		public void AnimShowReachedStarPopup()
		{
			startShowReachedStarPopupTime = Time.time;

			bool show_fade_popup = bgFadeReachedStarPopup.gameObject.activeSelf == false;
			Sequence sqShow = DOTween.Sequence ();
			
			reachedStarPopup.SetActive(true);
			reachedStarPopup.OnShowPopup();
			reachedStarPopup.RectTr.anchoredPosition = new Vector2(0f, 1000f);

			if (show_fade_popup) 
			{
				bgFadeReachedStarPopup.gameObject.SetActive(true);
				sqShow.Insert(0, bgFadeReachedStarPopup.DOFade(0.6f, 0.4f));
			}
			sqShow.Insert(0, reachedStarPopup.RectTr.DOAnchorPos( new Vector2(0f, 0f), 0.4f));	
			PlayerPrefs.SetInt (REACHED_STAR_POPUP_STATUS, 1);
		}

		/// <summary>
		/// Hides within 1 s of showing are ignored. The stored flags are cleared when the hide
		/// starts, not when its tween completes.
		/// </summary>
		public void AnimHideReachedStarPopup()
		{
			if (startShowReachedStarPopupTime + 1f < Time.time) 
			{
				Sequence sqHide = DOTween.Sequence ();
				reachedStarPopup.RectTr.anchoredPosition = new Vector2(0f, 0f);
				
				sqHide.Insert(0, bgFadeReachedStarPopup.DOFade(0f, 0.4f));
				sqHide.Insert(0, reachedStarPopup.RectTr.DOAnchorPos( new Vector2(0f, 1000f), 0.4f));			
				sqHide.OnComplete(() => 
				{
					reachedStarPopup.OnHidePopup();
					reachedStarPopup.SetActive(false);
					bgFadeReachedStarPopup.gameObject.SetActive(false);
				});	
				PlayerPrefs.SetInt (REACHED_STAR_POPUP_STATUS, 0);
				PlayerPrefs.SetInt (REACHED_STAR_POPUP_RWD, 0);
			}
		}
		#endregion

		#region Show Shop stars popup
		public void AnimShowShopStarsPopup()
		{
			bool show_fade_popup = bgFadeShopStarsPopup.gameObject.activeSelf == false;
			Sequence sqShow = DOTween.Sequence ();
			
			shopStarsPopup.SetActive(true);
			shopStarsPopup.OnShowPopup();
			shopStarsPopup.RectTr.anchoredPosition = new Vector2(0f, 1000f);

			if (show_fade_popup) 
			{
				bgFadeShopStarsPopup.gameObject.SetActive(true);
				sqShow.Insert(0, bgFadeShopStarsPopup.DOFade(0.6f, 0.4f));
			}
			sqShow.Insert(0, shopStarsPopup.RectTr.DOAnchorPos( new Vector2(0f, 0f), 0.4f));
			GameAnalytics.Instance.TrackIAPShop ();
		}

		/// <summary>
		/// All three branches play the same hide. The only difference is whether an interstitial
		/// comes first, which happens when no ad was watched and the previous state was MainMenu.
		/// </summary>
		public void AnimHideShopStarsPopup()
		{
			//Если взял смотртеть рекламу, то анимируем просто скрытие окна, без таршиалки
			if (shopStarsPopup.IsAlreadyLookedAd) 
			{
				Sequence sqHide = DOTween.Sequence ();
				shopStarsPopup.RectTr.anchoredPosition = new Vector2(0f, 0f);
				
				sqHide.Insert(0, bgFadeShopStarsPopup.DOFade(0f, 0.4f));
				sqHide.Insert(0, shopStarsPopup.RectTr.DOAnchorPos( new Vector2(0f, 1000f), 0.4f));			
				sqHide.OnComplete(() => 
				{
					shopStarsPopup.OnHidePopup();
					shopStarsPopup.SetActive(false);
					bgFadeShopStarsPopup.gameObject.SetActive(false);
				});	
			} 
			else 
			{
				if (gameManager.GetPrevGameState() == GameState.MainMenu) 
				{
					PublishingService.Instance.ShowInSceneIntersitital (() => 
					{
						Sequence sqHide = DOTween.Sequence ();
						shopStarsPopup.RectTr.anchoredPosition = new Vector2 (0f, 0f);

						sqHide.Insert (0, bgFadeShopStarsPopup.DOFade (0f, 0.4f));
						sqHide.Insert (0, shopStarsPopup.RectTr.DOAnchorPos (new Vector2 (0f, 1000f), 0.4f));
						sqHide.OnComplete (() => 
						{
							shopStarsPopup.OnHidePopup ();
							shopStarsPopup.SetActive (false);
							bgFadeShopStarsPopup.gameObject.SetActive (false);
						});
					});
				}
				else 
				{
					Sequence sqHide = DOTween.Sequence ();
					shopStarsPopup.RectTr.anchoredPosition = new Vector2(0f, 0f);
					
					sqHide.Insert(0, bgFadeShopStarsPopup.DOFade(0f, 0.4f));
					sqHide.Insert(0, shopStarsPopup.RectTr.DOAnchorPos( new Vector2(0f, 1000f), 0.4f));			
					sqHide.OnComplete(() => 
					{
						shopStarsPopup.OnHidePopup();
						shopStarsPopup.SetActive(false);
						bgFadeShopStarsPopup.gameObject.SetActive(false);
					});
				}
			}			
		}
		#endregion

		#region Click Buttons

		public void ChangeStateToMenu()
		{
			gameManager.SetGameState(GameState.Menu);
		}

		/// <summary>
		/// Does nothing if no rewarded video is ready. A completed video revives the game, and an
		/// incomplete one falls back to ChangeToPrevState.
		/// </summary>
		public void ReviveGame()
		{
			if (PublishingService.Instance.IsRewardedVideoReady ()) 
			{
				GameAnalytics.Instance.TrackRV ("REVIVE");
				PublishingService.Instance.ShowRewardedVideo((isCompleted) => 
				{
					if (isCompleted) 
					{
						gameManager.Revive ();
						GameAnalytics.Instance.TrackRVComplete ("REVIVE");
					} 
					else 
					{
						ChangeToPrevState ();
					}
				});
			}
		}

		public void RestartGame()
		{
			gameManager.Restart();
		}

		public void ChangeStateToShop()
		{
			gameManager.SetGameState(GameState.Shop);
			GameAnalytics.Instance.TrackIAPShop ();
		}

		public void ChangeStateToPause()
		{
			gameManager.SetGameState(GameState.Pause);
		}

		/// <summary>
		/// Plays the negative click and refuses to pause while the game is over or before launch
		/// has finished.
		/// </summary>
		public void ChangeStateToPauseInGame()
		{
			if (gameManager.IsGameOver) 
			{
				sound.PlaySound("UINegativeClick");
				return;
			}
			if(!isAlreadyLaunch) 
			{
				sound.PlaySound("UINegativeClick");
				return;
			}
			gameManager.SetGameState(GameState.Pause);
			sound.PlaySound("UIClick");
		}

		public void ChangeStateToSettings()
		{
			gameManager.SetGameState(GameState.Settings);
			GameAnalytics.Instance.TrackIAPShop ();
		}

		/// <summary>
		/// Calls within 0.65 s of the last accepted one are ignored: if one was accepted at 5.0, a
		/// call at 5.5 is dropped and one at 5.7 goes through. An open rate-us popup takes
		/// priority. A Pause entered from NoMoreMoves returns straight to Play.
		/// </summary>
		public void ChangeToPrevState()
		{
			if (lastChangePrevState + 0.65f < Time.time) 
			{
				lastChangePrevState = Time.time;

				if (rateUs.ActiveSelf) 
				{
					HideRateUsWindow();
				} 
				else if (gameManager.GetGameState () == GameState.Pause && 
					     gameManager.GetPrevGameState () == GameState.NoMoreMoves) 
				{
					gameManager.SetGameState (GameState.Play);
				} 
				else 
				{
					// Going back from GameOver restarts the game, and going back from NoMoreMoves
					// continues it.
					if (gameManager.GetGameState () == GameState.GameOver) 
					{
						gameManager.Restart();
					} 
					else if (gameManager.GetGameState () == GameState.NoMoreMoves) 
					{
						gameManager.ContinueGameAfterNoMoreMoves();
					}
					else if (gameManager.GetGameState () == GameState.Revive) 
					{
						revive.OnCloseButtonClicked();
					}
					else if (gameManager.GetGameState () == GameState.Pause) 
					{
						PublishingService.Instance.ShowInSceneIntersitital (() => 
						{
							gameManager.ChangePrevGameState();
						});
					} 
					else if (gameManager.GetGameState () == GameState.Gift) 
					{
						if (gameManager.GetPrevGameState () == GameState.MainMenu) 
						{
							PublishingService.Instance.ShowInSceneIntersitital (() => 
							{
								gameManager.ChangePrevGameState ();
							});
						} 
						else 
						{
							gameManager.ChangePrevGameState ();
						}
					} 
					else if (gameManager.GetGameState () == GameState.Shop) 
					{
						// A shop opened from Pause returns to Play after the interstitial, not to
						// Pause.
						if (gameManager.GetPrevGameState () == GameState.Pause) 
						{
							PublishingService.Instance.ShowInSceneIntersitital (() => 
							{
								gameManager.SetGameState (GameState.Play);
							});
						} 
						else 
						{
							gameManager.ChangePrevGameState ();
						}
					} 
					else if (gameManager.GetGameState () == GameState.DailyQuest) 
					{
						PublishingService.Instance.ShowInSceneIntersitital (() => 
						{
							gameManager.ChangePrevGameState ();
						});
					} 
					else if (gameManager.GetGameState () == GameState.Missions) 
					{
						
						// The analytics event depends on whether the current mission is completed,
						// and both cases go back to the previous state.
						if (ResourceManager.Instance.Mission.CurrentMission.IsCompleted) 
						{
							GameAnalytics.Instance.TrackMissionCompletePopupClicks ("close");
						} 
						else 
						{
							GameAnalytics.Instance.TrackMissionStartPopupClicks ("close");
						}
						gameManager.ChangePrevGameState ();
					} 
					else 
					{
						gameManager.ChangePrevGameState ();
					}
				}
			}
		}

		/// <summary>
		/// Closing skins goes to Play after the interstitial, whatever the previous state was.
		/// </summary>
		public void ClickCloseSkins()
		{
			PublishingService.Instance.ShowInSceneIntersitital (() => 
			{
				gameManager.SetGameState (GameState.Play);
			});
		}

		/// <summary>
		/// Requires at least 100 stars: 100 passes because 100 - 100 &gt;= 0, and 99 fails.
		/// </summary>
		public void ChangeStateToRndSkinShop()
		{
			if (ResourceManager.Instance.Stars - 100 >= 0) 
			{
				gameManager.SetGameState(GameState.RandomSkin);
			}
		}

		/// <summary>
		/// The rate-us backdrop is switched on instantly, and AnimShowPopup also handles the shared
		/// bgFade.
		/// </summary>
		public void ShowRateUsWindow()
		{
			bgFadeRateUs.gameObject.SetActive(true);
			AnimShowPopup (rateUs);
		}

		public void HideRateUsWindow()
		{
			bgFadeRateUs.gameObject.SetActive(false);
			AnimHidePopup(rateUs);
		}

		public void HideReviveWindow()
		{
			AnimHidePopup(revive);
		}

		public void HideNoMoreMovesWindow()
		{
			AnimHidePopup(noMoreMoves);
		}

		/// <summary>
		/// Same confirmation flow as ClickWelcomeBackStartNewGame, but there is no welcome-back
		/// popup to hide.
		/// </summary>
		public void ShowRestartGameConfirmPopup()
		{
			messagePopupWindow.SetValues(
				UIMessagePopup.MessageType.TwoBtn, 
				LangManager.Instance.Get("YouWantToRestart"),
				new Action(() => 
				{
					AnimHideMessagePopup();
					PublishingService.Instance.ShowSceneTransitionInterstitial (() => 
					{
						gameManager.SetGameState(GameState.Menu);
						gameManager.OnToMainMenuFromPause();
						GameAnalytics.Instance.TrackInterstitial();

						if (ResourceManager.Instance.GridValues_0.ContainsKey("IsGameOver")) 
						{
							ResourceManager.Instance.GridValues_0["IsGameOver"] = "1";
						} 
						else 
						{
							ResourceManager.Instance.GridValues_0.Add("IsGameOver", "1");
						}
						ResourceManager.Instance.Save();
					});
				}),
				new Action(() => 
				{
					AnimHideMessagePopup();
				})
			);
			
			AnimShowMessagePopup ();
		}

		public void HideMessagePopup()
		{
			AnimHideMessagePopup();
		}

		/// <summary>
		/// Shares only when a screenshot texture exists, using the localized text with an address
		/// appended.
		/// </summary>
		public void SocialShare()
		{
			if (GameManager.CurrTextureScreenshot != null) 
			{
				string shareText = LangManager.Instance.Get ("ShareNativeText") + " https://play.google.com/store/apps/details?id=com.example.linesgame";
				FMNativeUtils.Instance.OpenShareDialog (shareText, string.Empty, GameManager.CurrTextureScreenshot);
			}
		}

		public void OnMoreAppsButtonClicked()
		{
			PublishingService.Instance.ShowAppShelf();
		}
		#endregion
		
		/// <summary>
		/// With timeScale at 0, Time.time stops advancing, which also holds the ChangeToPrevState
		/// throttle and the reached-star hide delay until time resumes.
		/// </summary>
		void PublishingService_OnSessionStartShown ()
		{
			Time.timeScale = 0.0f;
		}
		
		void PublishingService_OnSessionStartHidden ()
		{
			Time.timeScale = 1f;
		}
	}
}
