/*
 * Shows and hides the gameplay HUD panels for the current game mode, and keeps the moves counter
 * and countdown text in step with ResourceManager. OnEnable subscribes the handlers to
 * ResourceManager and GameManager events, then calls them once by hand; OnDisable removes them.
 * Timed modes (sec60, sec120) hide undo, power-ups, stars and missions and use the countdown panel
 * instead. After a restart that panel shows a tutorial line, and once the countdown starts it
 * shows the title and value. Move modes (moves30, moves60) show the moves counter instead of the
 * score.
 */
using DG.Tweening;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
	public class UIGameplay : MonoBehaviour
	{
		[SerializeField] GameManager game;
		[SerializeField] SoundManager soundManager;
		[SerializeField] GameSkins skins;
		[Header("Panels")]
		[SerializeField] GameObject undoPanel;
		[SerializeField] GameObject powerUpPanel;
		[SerializeField] GameObject countdownTimerPanel;
		[SerializeField] GameObject countMovesPanel;
		[SerializeField] GameObject starsPanel;
	
		[SerializeField] GameObject nextItemPanel;
		[SerializeField] GameObject scorePanel;
		[SerializeField] GameObject smallMissionsPanel;


		[SerializeField] Text countdownTimerTitle;
		[SerializeField] Text countdownTimerValue;
		[SerializeField] Text countdownTutorialMessage;
		[SerializeField] Text countMoves;
		/// <summary>
		/// Looping pulse on the moves text. It is non-null only while a pulse exists that has not
		/// been killed, so each update does not stack another loop.
		/// </summary>
		Sequence sqCountMoves;

		private void OnEnable()
		{
			ResourceManager.Instance.OnUpdateTimerCountdownMode += ResourceManager_OnUpdateTimerCountdownMode;
            ResourceManager.Instance.OnUpdateCountMovesMode += ResourceManager_OnUpdateCountMovesMode;
            game.OnChangeGameState += GameManager_OnChangeGameState;
			game.OnStartCountdownTimer += GameManager_OnStartCountdownTimer;
			game.OnRestartGame += GameManager_OnRestartGame;

			// The events only report changes, so the handlers run once with the current values to
			// bring a freshly enabled HUD up to date.
			ResourceManager_OnUpdateTimerCountdownMode(ResourceManager.Instance.CountdownModeTimer);
			GameManager_OnChangeGameState(game.GetGameState());
            ResourceManager_OnUpdateCountMovesMode(ResourceManager.Instance.CountMoves);
        }

		private void OnDisable()
		{
			// The ResourceManager events are detached only while ResourceManager.IsNull is false;
			// the GameManager events are detached in every case.
			if (!ResourceManager.IsNull)
			{
                ResourceManager.Instance.OnUpdateTimerCountdownMode -= ResourceManager_OnUpdateTimerCountdownMode;
                ResourceManager.Instance.OnUpdateCountMovesMode -= ResourceManager_OnUpdateCountMovesMode;
            }

            game.OnChangeGameState -= GameManager_OnChangeGameState;
			game.OnStartCountdownTimer -= GameManager_OnStartCountdownTimer;
			game.OnRestartGame -= GameManager_OnRestartGame;
		}

        void ResourceManager_OnUpdateCountMovesMode(int count)
        {
            countMoves.text = count.ToString();

            //
            // 5e den asagisinda yanma efekti yapacagiz.
            //
			if (count <= 5 && count > 0)
			{
				if (sqCountMoves == null)
                	sqCountMoves = DOTween
                        .Sequence()
                        .Append(countMoves.rectTransform.DOScale(1.15f, 0.3f))
                        .Append(countMoves.rectTransform.DOScale(1.0f, 0.3f))
						.SetLoops(-1);
            }
			else 
			{
				// The loop is killed only while it is playing. The scale is reset to one
				// afterwards, since the loop can stop mid-grow.
				if (sqCountMoves != null && sqCountMoves.IsPlaying())
				{
					sqCountMoves.Kill();
					sqCountMoves = null;
					countMoves.rectTransform.localScale = Vector3.one;
				}
			}
        }

		void GameManager_OnChangeGameState(GameState state)
		{
			// In timed modes this handler hides the stars but leaves the countdown panel alone;
			// the restart and countdown handlers drive that panel.
			countMovesPanel.SetActive(ResourceManager.Instance.CurrentGameMode == GameMode.moves30 || ResourceManager.Instance.CurrentGameMode == GameMode.moves60);
			starsPanel.SetActive(!(ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120));
			scorePanel.SetActive(!(ResourceManager.Instance.CurrentGameMode == GameMode.moves30 || ResourceManager.Instance.CurrentGameMode == GameMode.moves60));

			if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120)
			{
				undoPanel.SetActive(false);
				powerUpPanel.SetActive(false);

				// gorev paneli her zaman gizli.
				smallMissionsPanel.SetActive(false);
			}
			else
			{
				// kucuk gorev paneli aktif mi?
				smallMissionsPanel.SetActive(ResourceManager.Instance.Mission.CurrentMission.Id != -1);

				// countdown timer panel her zaman gizli.
				countdownTimerPanel.SetActive(false);

				undoPanel.SetActive(true);
				powerUpPanel.SetActive(true);
			}


			// 60sec'de pencere gosterilince sureyi durdur.
			if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120)
			{
				// Only in timed modes does reaching GameOver stop the ticking sound.
				if (state == GameState.GameOver)
				{
					soundManager.StopTicTac();
				}
			}
		}

		/// <summary>
		/// On restart in a timed mode, the countdown panel opens with only the tutorial message:
		/// the localized TutorialCountdownMode template filled with 60 for sec60 or 120 for sec120.
		/// Title and value stay hidden until GameManager_OnStartCountdownTimer swaps them in. Other
		/// modes close the countdown panel and bring back undo, power-ups and stars.
		/// </summary>
		void GameManager_OnRestartGame()
		{
			if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120)
			{
				undoPanel.SetActive(false);
				powerUpPanel.SetActive(false);
				starsPanel.SetActive(false);
				
				countdownTimerPanel.SetActive(true);
				smallMissionsPanel.SetActive(false);
				
				if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60)
				{
					countdownTutorialMessage.text = string.Format(LangManager.Instance.Get("TutorialCountdownMode"), 60);	
				}
				else
				{
					countdownTutorialMessage.text = string.Format(LangManager.Instance.Get("TutorialCountdownMode"), 120);	
				}
				
				countdownTutorialMessage.gameObject.SetActive(true);
				countdownTimerTitle.gameObject.SetActive(false);
				countdownTimerValue.gameObject.SetActive(false);
			}
			else
			{
				countdownTimerPanel.SetActive(false);
				countdownTutorialMessage.gameObject.SetActive(false);
				countdownTimerTitle.gameObject.SetActive(false);
				countdownTimerValue.gameObject.SetActive(false);
				// The missions panel shows only when the current mission's Id is not -1.
				smallMissionsPanel.SetActive(ResourceManager.Instance.Mission.CurrentMission.Id != -1);

				undoPanel.SetActive(true);
				powerUpPanel.SetActive(true);
				starsPanel.SetActive(true);
			}
		}

		/// <summary>
		/// Switches the countdown panel from the tutorial message to the running title and value,
		/// and hides undo, power-ups and missions.
		/// </summary>
		void GameManager_OnStartCountdownTimer()
		{
			undoPanel.SetActive(false);
			powerUpPanel.SetActive(false);
			smallMissionsPanel.SetActive(false);
			
			countdownTimerPanel.SetActive(true);
			countdownTutorialMessage.gameObject.SetActive(false);
			countdownTimerTitle.gameObject.SetActive(true);
			countdownTimerValue.gameObject.SetActive(true);
		}

		//
		// Geri saymaya göre geri sayım alanını güncelliyoruz.
		//
		void ResourceManager_OnUpdateTimerCountdownMode(int timer)
		{

			if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120)
			{
				// The value text is refreshed even while the panel is hidden, but colour and pulse
				// apply only while it is active.
				countdownTimerValue.text = Helpers.FormatTimeWithMinutes(timer);

				if (countdownTimerPanel.activeSelf)
				{
					// countdown timer textin rengini kalan sureye gore degistiriyoruz.
					if (timer < 10 && timer >= 0)
					{
						// A timer from 0 to 9 gets the warning colour; 10 or more gets the skin's
						// UI colour.
						countdownTimerValue.color = new Color32(254, 63, 107, 255);
					}
					else
					{
						countdownTimerValue.color = skins.CurrentSkin.UIColor;
					}


					// The pulse skips 0, so each update from 9 down to 1 starts a new 0.6 second
					// grow-and-shrink, while 0 only changes colour.
					if (timer < 10 && timer > 0)
					{
						DOTween.Sequence()
							.Append(countdownTimerValue.rectTransform.DOScale(1.1f, 0.3f))
							.Append(countdownTimerValue.rectTransform.DOScale(1.0f, 0.3f));
					}
				}
			}
		}
	}
}
