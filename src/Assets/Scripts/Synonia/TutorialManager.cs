using System.Collections.Generic;
using Assets.Base;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Synonia
{
    /// <summary>
    /// The first-launch tutorial on its own board. Each step lays out its board, shows which chain
    /// to draw and waits until the step's cell is converted; a wrong merge lays the step out again.
    /// After the last step the game goes on through GameManager.EndTutorial.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        [SerializeField] private GameManager game;
        [SerializeField] private Grid.Grid grid;
        [SerializeField] private List<TutorialEvent> _events = new List<TutorialEvent>();
        /// <summary>
        /// The boards of the steps one after another, each in the column-major order of
        /// Grid.GenerateStartField.
        /// </summary>
        [SerializeField] private List<int> _fields = new List<int>();
        [SerializeField] private float _stepDelay = 1f;
        [SerializeField] private Text message;
        [SerializeField] private Transform pointer;
        [SerializeField] private GameObject closeButton;

        private int currentStep;
        private bool isWaiting;

        public void StartTutorial(bool haveCloseButton)
        {
            closeButton.SetActive(haveCloseButton);
            currentStep = 0;
            isWaiting = true;
            // The board's animations subscribe in their Start, a frame after the tutorial wakes.
            DOVirtual.DelayedCall(_stepDelay, ShowStep);
        }

        public void CheckStep(IntVector2 convertedPosition)
        {
            if (isWaiting)
                return;
            isWaiting = true;
            var expected = _events[currentStep].PositionIntVector2;
            if (expected.x == convertedPosition.x && expected.y == convertedPosition.y)
                currentStep++;
            DOVirtual.DelayedCall(_stepDelay, () =>
            {
                if (currentStep < _events.Count)
                    ShowStep();
                else
                    Close();
            });
        }

        public void Close()
        {
            pointer.DOKill();
            grid.ClearField();
            game.EndTutorial();
        }

        private void ShowStep()
        {
            isWaiting = false;
            int size = _fields.Count / _events.Count;
            grid.ClearField();
            grid.GenerateStartField(_fields.GetRange(currentStep * size, size));

            message.text = LangManager.Instance.Get("TutorialStep" + (currentStep + 1));

            var positions = grid.GetGridItemPositions();
            var start = _events[currentStep].StartPositionIntVector2;
            var end = _events[currentStep].EndPositionIntVector2;
            pointer.DOKill();
            pointer.position = positions[start.x, start.y];
            pointer.DOMove(positions[end.x, end.y], 1f).SetLoops(-1, LoopType.Restart);
        }
    }
}
