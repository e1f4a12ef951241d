/*
 * Runs the opening animation. Awake stores each listed UI element's anchored position in its
 * UiShowObject, then pushes the element off that position. Every later move returns elements to
 * the stored value, so Awake must run before AnimShowUI, ShowUI or the mission handler.
 * AnimStartup shows the logo, times the slide-in and finally calls
 * GameManager.LaunchGameAfterAnimLogo; ShowUI places everything at once instead. When a mission
 * with Id 0 is generated, the sixth list element slides in and the game switches to the Missions
 * state.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    public class StartupManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject _logoPanelGameObject;

        [SerializeField]
        private float _logoDelay;
        [SerializeField]
        private float _showUIDelay;
        [SerializeField]
        private float _logoHideDelay;

        [SerializeField]
        private List<UiShowObject> _uiShowObjects;

        [SerializeField]
        private float _uiPaddig;
        [SerializeField]
        private float _uiDelay;

        [SerializeField]
        private RectTransform powerUpTopPanel;

        [SerializeField]
        private GameManager game;             

        private void Awake()
        {
            GenerateUiStartPositions();
        }

        private void OnEnable()
        {
            // Subscribes to the mission object that is current when the component is enabled.
            // OnDisable removes the handler only while ResourceManager still exists.
            net.priririx.lines2k.ResourceManager.Instance.Mission.CurrentMission.OnNewGenerated += ResourceManager_OnNewGenerated;
        }
        private void OnDisable()
        {
            if (!net.priririx.lines2k.ResourceManager.IsNull)
            {
                net.priririx.lines2k.ResourceManager.Instance.Mission.CurrentMission.OnNewGenerated -= ResourceManager_OnNewGenerated;
            }
        }

        /// <summary>
        /// The padding is subtracted from the stored position. For example, an element coming from
        /// the Left with padding 500 starts at x - 500 and later slides back to x.
        /// </summary>
        public void GenerateUiStartPositions()
        {
            foreach (UiShowObject uiShowObject in _uiShowObjects)
            {                
                uiShowObject.StartPositionVector3 = uiShowObject.GameObject.GetComponent<RectTransform>().anchoredPosition;
                Vector3 paddingVector3 = GetPaddingVector3(uiShowObject);
                uiShowObject.GameObject.GetComponent<RectTransform>().anchoredPosition = uiShowObject.StartPositionVector3 - paddingVector3;
            }

            //From miniGameHolder position to powerUpBox position
            powerUpTopPanel.anchoredPosition = new Vector2(0, 206);            
        }

        /// <summary>
        /// The sign is chosen so that subtracting the padding moves the element toward its named
        /// side: Left gives +x, Right -x, Top -y and Bot +y. A padding of 0 leaves every element in
        /// place.
        /// </summary>
        private Vector3 GetPaddingVector3(UiShowObject uiShowObject)
        {
            Vector3 padding;
            padding = new Vector3();

            if (uiShowObject.PositionFrom == UiShowObject.From.Left)
            {
                padding.x = _uiPaddig;
            }
            else if (uiShowObject.PositionFrom == UiShowObject.From.Right)
            {
                padding.x = -_uiPaddig;
            }
            else if (uiShowObject.PositionFrom == UiShowObject.From.Top)
            {
                padding.y = -_uiPaddig;
            }
            else if (uiShowObject.PositionFrom == UiShowObject.From.Bot)
            {
                padding.y = _uiPaddig;
            }

            return padding;
        }

        /// <summary>
        /// The logo shows at once. After 0.5 s two timers start. One waits _logoDelay, then
        /// _logoHideDelay, and then launches the game. The other waits _showUIDelay, then slides
        /// the UI in. The true argument makes _logoDelay and _showUIDelay ignore Time.timeScale.
        /// For example, with _logoDelay 2 and _logoHideDelay 1, the game launches at about 3.5 s.
        /// </summary>
        public void AnimStartup()
        {
            _logoPanelGameObject.SetActive(true);

            DOVirtual.DelayedCall(0.5f, () =>
            {
                DOVirtual.DelayedCall(_logoDelay, () =>
                {
                    DOVirtual.DelayedCall(_logoHideDelay, game.LaunchGameAfterAnimLogo);
                }, true);

                DOVirtual.DelayedCall(_showUIDelay, AnimShowUI, true);
            });
        }

        public void AnimShowUI()
        {
            // Element n, counting from 0, starts after (n+1) times _uiDelay. With _uiDelay 0.3,
            // the first three elements start at 0.3, 0.6 and 0.9 s.
            float currentDelay = _uiDelay;

            foreach (UiShowObject uiShowObject in _uiShowObjects)
            {
                UiShowObject showObject = uiShowObject;
                DOVirtual.DelayedCall(currentDelay, () =>
                {
                    ShowUiElement(showObject);
                });


                currentDelay += _uiDelay;
            }            

            //Show Top Panel
            powerUpTopPanel.DOAnchorPosY(-96, 0.5f).SetDelay(3.8f);            
        }

        // For skip animation
        public void ShowUI()
        {
            // Snaps every element to its stored position and the top panel to y -96, which is the
            // same end state AnimShowUI reaches with tweens.
            foreach (UiShowObject uiShowObject in _uiShowObjects)
            {
                uiShowObject.GameObject.GetComponent<RectTransform>().anchoredPosition = uiShowObject.StartPositionVector3;
            }

            powerUpTopPanel.anchoredPosition = new Vector2(powerUpTopPanel.anchoredPosition.x, -96);
        }

        /// <summary>
        /// Tweens the element back to its stored anchored position over 1 s.
        /// </summary>
        private void ShowUiElement(UiShowObject uiShowObject)
        {
            uiShowObject.GameObject.GetComponent<RectTransform>().DOAnchorPos(uiShowObject.StartPositionVector3, 1).SetEase(Ease.Linear, 2);
        }

        private void ResourceManager_OnNewGenerated(net.priririx.lines2k.Mission mission)
        {
			// Index 5 is the sixth entry of _uiShowObjects, so the list must hold at least six
			// elements. The element is first reset to its offset start so that it slides in again,
			// and its parent is activated before the tween starts.
			if (mission.Id == 0)
			{
				// If question is too hard, mission can generated after start
				_uiShowObjects[5].GameObject.GetComponent<RectTransform>().anchoredPosition =
					_uiShowObjects[5].StartPositionVector3 - GetPaddingVector3(_uiShowObjects[5]);

				_uiShowObjects[5].GameObject.transform.parent.gameObject.SetActive(true);
				ShowUiElement(_uiShowObjects[5]);

				game.SetGameState(GameState.Missions);
			}
        }        
   }
}
