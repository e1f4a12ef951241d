/*
 * Keeps the current and best score labels in sync with ResourceManager and awards points for
 * matches. takeItem and placeItem record a provisional score and text color. endTakeItem shows a
 * localized message chosen by item count. matchItem adds the GetScoreFor result to the score and
 * raises the best score when it is beaten. ResourceManager and restart subscriptions follow
 * OnEnable and OnDisable, while the grid subscriptions are made in Start.
 */
using System.Collections.Generic;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using net.priririx.lines2k;
using Synonia.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Synonia.GUI
{
    public class ScorePanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject grid = null;
        [SerializeField]
        private GameObject _bestSoceNumberGameObject = null;
        [SerializeField]
        private GameObject _currentSoceNumberGameObject = null;
        [SerializeField]
        private Text nextScoreText = null;
        [SerializeField]
        private GameObject _soundManagerGameObject = null;
        [SerializeField]
        private GameManager game = null;

        /// <summary>
        /// Score and count from the last accepted AddScoreInformation call; HideScoreInformation
        /// reads them.
        /// </summary>
        private int _lastScore = 0;
        private int _lastCount = 0;

        private global::Synonia.Data.LocalizationManager _localizationManager;
        private Assets.Scripts.Synonia.Data.GameSkins _gameSkins;

        /// <summary>
        /// Localization keys indexed by count bracket; HideScoreInformation needs at least five
        /// entries.
        /// </summary>
        [SerializeField]
        private List<string> _addScoreStrings = new List<string>();

        /// <summary>
        /// Found in Awake so both exist before Start subscribes to grid events that use them.
        /// </summary>
        private void Awake()
        {
            _localizationManager = FindObjectOfType<global::Synonia.Data.LocalizationManager>();
            _gameSkins = FindObjectOfType<Assets.Scripts.Synonia.Data.GameSkins>();
        }

        void Start()
        {
            grid.GetComponent<GridMatch>().matchItem += this.AddScore;
            grid.GetComponent<GridInput>().takeItem += this.AddScoreInformation;
            grid.GetComponent<GridInput>().placeItem += this.AddScoreInformation;
            grid.GetComponent<GridInput>().endTakeItem += this.HideScoreInformation;
        }

        private void OnEnable()
        {
            ResourceManager.Instance.OnChangeScore += ResourceManager_OnChangeScore;
            ResourceManager.Instance.OnChangeBestScore += ResourceManager_OnChangeBestScore;
            game.OnRestartGame += GameManager_OnRestartGame;

            // Pushes the current values into the labels at once, so they are correct without
            // waiting for the next change event.
            ResourceManager_OnChangeScore(ResourceManager.Instance.CurrentScore);
            ResourceManager_OnChangeBestScore(ResourceManager.Instance.BestScore, ResourceManager.Instance.CurrentGameMode);
        }

        private void OnDisable()
        {
            // Unsubscribing is skipped when IsNull reports the singleton gone during teardown.
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.OnChangeScore -= ResourceManager_OnChangeScore;
                ResourceManager.Instance.OnChangeBestScore -= ResourceManager_OnChangeBestScore;
            }

            if(game != null)
            {
                game.OnRestartGame -= GameManager_OnRestartGame;
            }

        }

        private void GameManager_OnRestartGame()
        {
            _bestSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.BestScore.ToString();
        }

        private void ResourceManager_OnChangeScore(int score)
        {
            _currentSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.CurrentScore.ToString();
        }

        /// <summary>
        /// Best-score changes for a game mode other than the current one are ignored.
        /// </summary>
        private void ResourceManager_OnChangeBestScore(int bestScore, GameMode mode)
        {
            if(ResourceManager.Instance.CurrentGameMode == mode)
            {
                _bestSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.BestScore.ToString();
            }
        }

        /// <summary>
        /// With a nonzero recorded score, picks a key by count: up to 2 uses entry 0, 3–4 entry 1,
        /// 5–6 entry 2, 7–8 entry 3, above 8 entry 4; e.g. a count of 5 shows entry 2.
        /// </summary>
        private void HideScoreInformation(GridItem gridItem)
        {
            if (_lastScore != 0)
            {
                if (_lastCount <= 2)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[0]);
                }
                else if (_lastCount <= 4)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[1]);
                }
                else if (_lastCount <= 6)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[2]);
                }
                else if (_lastCount <= 8)
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[3]);
                }
                else
                {
                    nextScoreText.text = _localizationManager.GetString(_addScoreStrings[4]);
                }

                // Pops the text up, then after 0.6 s shrinks it to zero, but only for counts above
                // one.
                if(_lastCount > 1)
                {
                    var sequence = DOTween.Sequence();
                    sequence.Append(nextScoreText.rectTransform.DOScale(1.4f, 0.2f).SetEase(Ease.InOutQuad));
                    sequence.Append(nextScoreText.rectTransform.DOScale(0f, 0.2f).SetDelay(0.6f).SetEase(Ease.InQuad));
                }
            }
        }

        /// <summary>
        /// Ignores a call that gives the same score as before unless count is 1. Counts 2 and 3 of
        /// one number both score number * 2, so moving from 2 to 3 leaves _lastCount at 2.
        /// </summary>
        private void AddScoreInformation(GridItem gridItem, int count)
        {
            var tempScore = GetScoreFor(gridItem, count);

            if(_lastScore == tempScore && count != 1)
            {
                return;
            }

            nextScoreText.color = gridItem.MainRenderer.color;

            _lastScore = tempScore;
            _lastCount = count;
        }

        /// <summary>
        /// Scores from the first item's number and the list size, so the list must not be empty; a
        /// new best is stored for the current game mode and both labels get a bump.
        /// </summary>
        private void AddScore(List<GridItem> takenGridItems, int nextnumber)
        {


            var count = GetScoreFor(takenGridItems[0], takenGridItems.Count);
            ResourceManager.Instance.CurrentScore += count;

            _currentSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.CurrentScore.ToString();

            if (ResourceManager.Instance.BestScore < ResourceManager.Instance.CurrentScore)
            {
                ResourceManager.Instance.SetBestScore(ResourceManager.Instance.CurrentScore, ResourceManager.Instance.CurrentGameMode);

                ZoomPlusAnimation(_bestSoceNumberGameObject.GetComponent<RectTransform>(), 1.1f);
            }

            ZoomPlusAnimation(_currentSoceNumberGameObject.GetComponent<RectTransform>(), 1.1f);
            _currentSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.CurrentScore.ToString();
            _bestSoceNumberGameObject.GetComponent<Text>().text = ResourceManager.Instance.BestScore.ToString();
        }

        /// <summary>
        /// Computes number * 2^floor(log2 count) * (1 + floor(log2 count - 1)): count 1 gives 0,
        /// counts 2 and 3 give number * 2, 4 gives number * 8, 8 gives number * 24; e.g. number 4
        /// with count 4 gives 4 * 4 * 2 = 32.
        /// </summary>
        private int GetScoreFor(GridItem gridItem, int count)
        {
            var scoreNumberWithoutExponent = (int)Mathf.Round(gridItem.Number * Mathf.Pow(2, Mathf.FloorToInt(Mathf.Log(count, 2))) * (1 + Mathf.FloorToInt(Mathf.Log(count, 2) - 1)));
            var score = scoreNumberWithoutExponent;

            return score;
        }

        /// <summary>
        /// Bumps to the given scale, then returns to 1 over two 0.3 s steps.
        /// </summary>
        private void ZoomPlusAnimation(RectTransform rectTransform, float scale)
        {
            var scoreSequence = DOTween.Sequence();
            scoreSequence.Append(rectTransform.DOScale(scale, 0.3f));
            scoreSequence.Append(rectTransform.DOScale(1f, 0.3f));
        }

        void Update()
        {

        }
    }
}
