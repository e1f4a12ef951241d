/*
 * Controls which modal dialog is showing and animates each one opening and closing with DOTween.
 * Show methods go through OpenDialogAnimation, which sets _currentDialog and _inDialog. After 0.05
 * s it switches the game manager to GameState.Dialog, fades in optional dimming overlays and zooms
 * the dialog up from scale 0. CloseDialog, CloseAllMenuDialogs and CloseAllDialogs shrink dialogs
 * over 0.3 s, then DisableAfterDelay deactivates each one and may restore GameState.Play. Update
 * maps the Escape key onto these closers by _currentDialog, or leaves the app when no dialog is
 * open.
 */
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Tallerel.Sharing;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Synonia.GUI
{
    /// <summary>
    /// Менеджер диалоговых окон. 
    /// </summary>
    public class DialogsPanel : MonoBehaviour, IDialoisPanelEvents
    {
        /// <summary>
        /// Dimming overlay behind game dialogs. It fades to alpha 0.6 when a dialog opens with
        /// showBackround and back to 0 in CloseAllDialogs.
        /// </summary>
        [SerializeField]
        private GameObject _backroundGameObject;

        [SerializeField]
        private GameObject _pauseDialoGameObject;

        [SerializeField]
        private GameObject _restartDialogGameObject;

        [SerializeField]
        private GameObject _shopDialogGameObject;

        [SerializeField]
        private GameObject _randomSkinDialogGameObject;

        [SerializeField]
        private GameObject _aboutDialogGameObject;

        [SerializeField]
        private GameObject _moreGamesDialogGameObject;

        [SerializeField]
        private GameObject _rateAppDialogGameObject;

        [SerializeField]
        private GameObject _shareDialogGameObject;

        [SerializeField]
        private GameObject _settingsDialogGameObject;

        [SerializeField]
        private GameObject _gameOverDialogGameObject;

        [SerializeField]
        private GameObject _vkDialogGameObject;

        /// <summary>
        /// Must carry an IGameManagerEvents component, because every open and every
        /// DisableAfterDelay call use it to set the game state.
        /// </summary>
        [SerializeField]
        private GameObject _gameManagerGameObject;

        [SerializeField]
        private GameObject _gridAnimationGameObject;

        /// <summary>
        /// Second overlay, used only for settings and achievements, which open over the menu
        /// dialog. Only CloseAllMenuDialogs fades it out.
        /// </summary>
        [SerializeField]
        private GameObject _menuBackgroundGameObject;

        [SerializeField]
        private GameObject _menuDialogGameObject;

        [SerializeField]
        private GameObject _achivmentsDialogGameObject;

        /// <summary>
        /// Found in Awake and may be null, so every PlaySound call checks it first.
        /// </summary>
        private SoundManager _soundManager;

        /// <summary>
        /// Set by every OpenDialogAnimation and cleared only by CloseAllDialogs. After CloseDialog
        /// or CloseAllMenuDialogs it stays true, so Escape keeps taking the dialog branch.
        /// </summary>
        private bool _inDialog;
        /// <summary>
        /// The dialog that Escape acts on. After CloseDialog sets it to null, the next Escape falls
        /// through to CloseAllDialogs.
        /// </summary>
        private GameObject _currentDialog;

        private void Awake()
        {
            // Looked up in Awake so it is ready before Start runs the closers, which play a sound.
            _soundManager = FindObjectOfType<SoundManager>();
        }

        private void Start()
        {
            // Runs both closers so every dialog and overlay begins inactive. The menu dialog is
            // among those CloseAllDialogs disables, so its DisableAfterDelay call sets
            // GameState.Play after 0.3 s.
            CloseAllMenuDialogs();
            CloseAllDialogs();
        }

        // Update is called once per frame
        void Update()
        {
            // On Android, Unity reports the system back button as KeyCode.Escape.
            if (Input.GetKeyDown(KeyCode.Escape)) // back
            {
                if (_inDialog)
                {
                    // About and more-games close alone and keep what lies behind them. Settings
                    // and achievements close as the menu group, and the _vkDialogGameObject dialog
                    // ignores back. Anything else, including a null _currentDialog, closes every
                    // game dialog.
                    if (_currentDialog == _aboutDialogGameObject)
                        CloseDialog(_aboutDialogGameObject);
                    else if (_currentDialog == _moreGamesDialogGameObject)
                        CloseDialog(_moreGamesDialogGameObject);
                    else if (_currentDialog == _achivmentsDialogGameObject || _currentDialog == _settingsDialogGameObject)
                        CloseAllMenuDialogs();
                    else if (_currentDialog == _vkDialogGameObject)
                        return;
                    else
                    CloseAllDialogs();
                }
                else
                {
                    // With no dialog open, Android sends the activity to the background through
                    // moveTaskToBack; other platforms quit.
                    if(Application.platform == RuntimePlatform.Android)
                    {
                        // The using blocks dispose the two JNI wrappers right after the single
                        // call.
                        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                            activity.Call<bool>("moveTaskToBack", true);
                    }
                    else
                    Application.Quit();
                }
            }
        }

        public void ShowPauseDialog()
        {
            OpenDialogAnimation(_pauseDialoGameObject, true);
        }

        public void ShowRestartDialog()
        {
            // CloseAllDialogs shrinks and disables the old dialogs at 0.3 s, and the open adds its
            // own 0.05 s before SetActive(true). The new dialog and overlay therefore turn on at
            // about 0.35 s, after the disables, and the state ends as Dialog even though
            // DisableAfterDelay set Play at 0.3 s.
            CloseAllDialogs();

            DOVirtual.DelayedCall(0.3f, () =>
            {
                OpenDialogAnimation(_restartDialogGameObject, true);
            });
        }

        public void ShowAbouttDialog()
        {
            OpenDialogAnimation(_aboutDialogGameObject);
        }

        public void ShowMoreGamesDialog()
        {
            OpenDialogAnimation(_moreGamesDialogGameObject);
        }

        public void ShowRateAppDialog()
        {
            OpenDialogAnimation(_rateAppDialogGameObject, true);
        }

        /// <summary>
        /// Game over and rate-app are the two dialogs whose opening does not force running tweens
        /// to complete; see OpenDialogAnimation.
        /// </summary>
        internal void ShowGameOverDialog(int stars, int score)
        {
            OpenDialogAnimation(_gameOverDialogGameObject, true);
        }

        public void ShowMenuDialog()
        {
            CloseAllDialogs();

            DOVirtual.DelayedCall(0.3f, () =>
            {
                OpenDialogAnimation(_menuDialogGameObject, true);
            });
        }

        public void ShowSettingsDialog()
        {
            // Uses the menu overlay instead of the game overlay, because settings opens on top of
            // the menu dialog.
            OpenDialogAnimation(_settingsDialogGameObject, false, true);
        }

        public void ShowAchievementsDialog()
        {
            OpenDialogAnimation(_achivmentsDialogGameObject, false, true);
        }

        public void ShowShareDialog()
        {
            CloseAllDialogs();
            // The screenshot coroutine starts only after the 0.3 s wait, once the closing dialogs
            // have shrunk to scale 0. The share dialog opens from its callback.
            DOVirtual.DelayedCall(0.3f, () =>
            {
                StartCoroutine(ScreenshotTool.TakeScreenShot("Field.png", () =>
                {
                    OpenDialogAnimation(_shareDialogGameObject, true);
                }));
            });           
        }

        public void ShowVkDialog()
        {
            CloseAllDialogs();
            DOVirtual.DelayedCall(0.3f, () =>
            {
                OpenDialogAnimation(_vkDialogGameObject, true);
            });
        }

        /// <summary>
        /// Unlike the parameterless overload, this opens the shop at once over whatever is showing,
        /// with no overlay and no closing first.
        /// </summary>
        internal void ShowShopDialog(int openSkinId)
        {
            OpenDialogAnimation(_shopDialogGameObject);
        }

        public void ShowShopDialog()
        {
            CloseAllDialogs();

            DOVirtual.DelayedCall(0.3f, () =>
            {
                OpenDialogAnimation(_shopDialogGameObject);
            });        
        }

        public void ShowRandomSkin()
        {
            OpenDialogAnimation(_randomSkinDialogGameObject);
        }

        /// <summary>
        /// Both shorter overloads pass false for each overlay flag they omit.
        /// </summary>
        public void OpenDialogAnimation(GameObject dialogGameObject)
        {
            OpenDialogAnimation(dialogGameObject, false, false);
        }

        public void OpenDialogAnimation(GameObject dialogGameObject, bool showBackround)
        {
            OpenDialogAnimation(dialogGameObject, showBackround, false);
        }

        public void OpenDialogAnimation(GameObject dialogGameObject, bool showBackround, bool showMenuBackground)
        {
            // Recorded before the 0.05 s delay, so an Escape pressed during the wait already
            // targets this dialog.
            _currentDialog = dialogGameObject;

            _inDialog = true;
            Debug.Log("Show dialog: " + dialogGameObject.name);

            // CompleteAll(true) jumps every running tween to its end with callbacks, so a
            // half-finished close or zoom ends before this one starts. It is skipped for game over
            // and rate-app, whose running tweens keep going.
            if (_currentDialog != _gameOverDialogGameObject && _currentDialog != _rateAppDialogGameObject)
                DOTween.CompleteAll(true);

            DOVirtual.DelayedCall(0.05f, () =>
            {
                if (_soundManager != null)
                    _soundManager.PlaySound("DialogOpen");

                _gameManagerGameObject.GetComponent<IGameManagerEvents>().SetGameState(GameState.Dialog);

                if (showBackround)
                {
                    //backround
                    _backroundGameObject.SetActive(true);
                    // Alpha is zeroed first and the target is copied from that colour. The fade
                    // therefore always runs from black at alpha 0 to black at alpha 0.6 over 0.3
                    // s.
                    _backroundGameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);

                    Color targetColor = _backroundGameObject.GetComponent<Image>().color;
                    targetColor.a = 0.6f;

                    _backroundGameObject.GetComponent<Image>().DOColor(targetColor, 0.3f);
                }

                if (showMenuBackground)
                {
                    //menu backround
                    _menuBackgroundGameObject.SetActive(true);
                    _menuBackgroundGameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);

                    Color targetColor = _menuBackgroundGameObject.GetComponent<Image>().color;
                    targetColor.a = 0.6f;

                    _menuBackgroundGameObject.GetComponent<Image>().DOColor(targetColor, 0.3f);
                }

                dialogGameObject.SetActive(true);
                // Scale is zeroed before the zoom, which goes 0 to 1.1 in 0.3 s and then 1.1 to 1
                // in 0.1 s.
                dialogGameObject.GetComponent<RectTransform>().localScale = Vector3.zero;
                ZoomPlusAnimation(dialogGameObject.GetComponent<RectTransform>());
            });
        }

        /// <summary>
        /// Shrinks one dialog and deactivates it after 0.3 s. It leaves the overlays and _inDialog
        /// as they are.
        /// </summary>
        public void CloseDialog(GameObject dialogGameObject)
        {
            if (_soundManager != null)
                _soundManager.PlaySound("DialogHide");

            dialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);

            StartCoroutine(DisableAfterDelay(dialogGameObject, 0.3f));

            _currentDialog = null;
        }

        /// <summary>
        /// Closes settings, achievements and the menu overlay, but not the menu dialog itself. That
        /// dialog becomes current, matches none of Update's specific cases, and the next Escape
        /// runs CloseAllDialogs.
        /// </summary>
        public void CloseAllMenuDialogs()
        {
            if (_soundManager != null)
                _soundManager.PlaySound("DialogHide");

            _currentDialog = _menuDialogGameObject;

            Color targetColor = _menuBackgroundGameObject.GetComponent<Image>().color;
            targetColor.a = 0;
            _menuBackgroundGameObject.GetComponent<Image>().DOColor(targetColor, 0.3f);

            // While the menu dialog stays active, these DisableAfterDelay calls keep the state at
            // Dialog.
            StartCoroutine(DisableAfterDelay(_menuBackgroundGameObject, 0.3f));

            _settingsDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _achivmentsDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);

            StartCoroutine(DisableAfterDelay(_settingsDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_achivmentsDialogGameObject, 0.3f));
        }

        /// <summary>
        /// Handles the nine game dialogs and the game overlay. It does not touch about, more-games,
        /// settings, achievements or the menu overlay.
        /// </summary>
        public void CloseAllDialogs()
        {
            if (_soundManager != null)
                _soundManager.PlaySound("DialogHide");

            _inDialog = false;

            Color targetColor = _backroundGameObject.GetComponent<Image>().color;
            targetColor.a = 0;
            _backroundGameObject.GetComponent<Image>().DOColor(targetColor, 0.3f);

            _restartDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _gameOverDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _menuDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _rateAppDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _shareDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _vkDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _shopDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _randomSkinDialogGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);
            _pauseDialoGameObject.GetComponent<RectTransform>().DOScale(0, 0.3f);

            // Each disable waits the same 0.3 s as the shrink and fade, so objects switch off only
            // once they are invisible.
            StartCoroutine(DisableAfterDelay(_backroundGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_rateAppDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_restartDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_gameOverDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_menuDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_shareDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_vkDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_shopDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_randomSkinDialogGameObject, 0.3f));
            StartCoroutine(DisableAfterDelay(_pauseDialoGameObject, 0.3f));
        }

        //Включает игру после анимации закрытия
        IEnumerator DisableAfterDelay(GameObject activeGameObject, float delay)
        {
            // Each call sets the game state to Play, unless the menu dialog stays open behind the
            // object it disables.
            yield return new WaitForSeconds(delay);

            // activeSelf is read when the wait ends. In CloseAllDialogs the menu dialog's own call
            // passes the second test, so Play is set whatever order the coroutines resume in.
            if (!_menuDialogGameObject.activeSelf || activeGameObject == _menuDialogGameObject)
                _gameManagerGameObject.GetComponent<IGameManagerEvents>().SetGameState(GameState.Play);
            activeGameObject.SetActive(false);
        }

        private void ZoomPlusAnimation(RectTransform rectTransform)
        {
            Sequence mySequence1 = DOTween.Sequence();
            // Overshoot zoom: 1.1 over 0.3 s, then settles to 1 over 0.1 s, 0.4 s in all.
            mySequence1.Append(rectTransform.DOScale(1.1f, 0.3f)).Append(rectTransform.DOScale(1f, 0.1f));
        }
    }
}
