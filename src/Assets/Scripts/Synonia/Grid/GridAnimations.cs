/*
 * Plays the grid's animations. In Start it subscribes to the input and grid events on
 * _gridGameObject, and each event gets its own handler: taking an item, placing it, removing it
 * toward another item, sliding it down a column, dropping it in from the spawn point, and
 * converting it. Each handler uses DOTween scale, move and fade tweens, either on the real
 * GridItem or on a temporary copy taken from TrashMan. Some handlers turn IsAvailableToMatch off
 * or on around the motion, so the item can only be matched once its tween has settled. Every
 * grid-motion timing is _gridItemSpeed multiplied by a number of rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;

namespace Assets.Scripts.Synonia.Grid
{
    public class GridAnimations : MonoBehaviour
    {
        private const double Tolerance = 0.01;

        [SerializeField] private GameObject _gridGameObject;
        [SerializeField] private GameObject _gameSkinsGameObject;
        [SerializeField] private GameObject _starGameObject;

        [SerializeField] private GameObject _starUiGameObject;

        [SerializeField] private GameObject _griditemAnimationGameObject;
        /// <summary>
        /// Seconds per grid row. FadeItemFromSpawnTo and GetMoveTime multiply row counts by this
        /// value to get their delays and tween durations.
        /// </summary>
        [SerializeField] private float _gridItemSpeed = 0.3f;
        [SerializeField] private GameObject _griditemRoundGameObject;
        [SerializeField] float _pauseAfterItemConvert = 0.3f;
        [SerializeField] private Camera _uiCamera;
        [SerializeField] private GameObject topStarIcon;

        public float PauseAfterItemConvert => _pauseAfterItemConvert;
        private GridPool _gridPool;
        private void Awake()
        {
            // This is looked up in Awake so the pool reference is set before any handler wired in
            // Start can run.
            _gridPool = FindObjectOfType<GridPool>();
        }
        private void Start()
        {
            // The GridInput and Grid components must both be on _gridGameObject, because
            // GetComponent returns null when a component is missing and the += would then throw.
            _gridGameObject.GetComponent<GridInput>().takeItem += TakeItemToHand;
            _gridGameObject.GetComponent<GridInput>().placeItem += PlaceItemFromHand;
            _gridGameObject.GetComponent<Grid>().RemoveItemEvent += RemoveItemTo;
            _gridGameObject.GetComponent<Grid>().FadeItemEvent += FadeItemTo;
            _gridGameObject.GetComponent<Grid>().FadeItemFromSpawnEvent += FadeItemFromSpawnTo;
            _gridGameObject.GetComponent<Grid>().ConvertItemEvent += ConvertItem;
        }
        /// <summary>
        /// Takes an object from the pool and copies the source GridItem's renderer colour, sprite,
        /// Number and Star onto it, so the copy looks like the item it stands in for.
        /// </summary>
        GameObject CreateAnimationCopyOfGridItemGameObject(GameObject fadetogameobject, bool resetItem = false)
        {
            GameObject poolObject = _gridPool.GetFromPool();
            poolObject.transform.position = fadetogameobject.transform.position;
            // A zero-duration DOScale sets the scale to 1 at once, clearing any scale the pooled
            // object kept from its last use.
            poolObject.transform.DOScale(1, 0);
            poolObject.GetComponent<GridItemAnimation>().RoundGameObject.GetComponent<SpriteRenderer>().color = fadetogameobject.GetComponent<GridItem>().MainRenderer.color;
            poolObject.GetComponent<GridItemAnimation>().RoundGameObject.GetComponent<SpriteRenderer>().sprite = fadetogameobject.GetComponent<GridItem>().MainRenderer.sprite;
            poolObject.GetComponent<GridItemAnimation>().Number = fadetogameobject.GetComponent<GridItem>().Number;
            poolObject.GetComponent<GridItemAnimation>().Star = fadetogameobject.GetComponent<GridItem>().Star;
            return poolObject;
        }

        /// <summary>
        /// Pulses every cell to 1.3 and back, staggered by 0.1s per cell in row-major order. For
        /// example, on a 3x3 grid the last cell starts at 0.8s and ends at 1.4s.
        /// </summary>
        public void GameOverAnimation(GridItem[,] gridItems)
        {
            int counter = 0;
            for (int i = 0; i < gridItems.GetLength(0); i++)
            {
                for (int j = 0; j < gridItems.GetLength(1); j++)
                {
                    // The lambda needs its own copies of x and y: C# for-loop variables are shared
                    // across iterations, so capturing i or j would give every callback the final
                    // values.
                    int x = i;
                    int y = j;
                    DOVirtual.DelayedCall(0.1f * counter, () => { ZoomPlusAnimation(gridItems[x, y].transform, 1.3f); });
                    counter += 1;
                }
            }
        }

        GameObject CreateRoundCopyOfGridItemGameObject(GameObject fadetogameobject)
        {
            // Unlike the pooled copy, this one copies only the SpriteRenderer colour onto the
            // round prefab.
            GameObject newGameObject = TrashMan.spawn(_griditemRoundGameObject, fadetogameobject.transform.position, Quaternion.identity);
            newGameObject.transform.DOScale(1, 0);
            newGameObject.GetComponent<SpriteRenderer>().color = fadetogameobject.GetComponent<SpriteRenderer>().color;
            return newGameObject;
        }
        /// <summary>
        /// Drops an item from the spawn point into its own grid cell. The item is hidden, moved to
        /// the spawn point and scaled from zero, then a sequence shows it after a delay and moves
        /// it. With speed 0.3, beforeY 2 and deltaY 3, it appears and starts moving at 0.61s and
        /// arrives at 1.51s.
        /// </summary>
        void FadeItemFromSpawnTo(Vector2 spawnPositionVector2, GridItem fadeGridItem, int deltaY, int beforeY)
        {
            fadeGridItem.KillTweens();
            fadeGridItem.gameObject.SetActive(false);
            fadeGridItem.transform.position = spawnPositionVector2;
            fadeGridItem.transform.localScale = Vector3.zero;
            fadeGridItem.transform.DOScale(1, 0.01f);
            Vector2 toVector = _gridGameObject.GetComponent<IGridEvents>().GetGridItemPositions()[fadeGridItem.GridPositionIntVector2.x, fadeGridItem.GridPositionIntVector2.y];
            int beforeY2 = fadeGridItem.GridPositionIntVector2.y;
            float delay = _gridItemSpeed * beforeY + 0.01f;
            float tweenTime = _gridItemSpeed * deltaY;
            Sequence seq = DOTween.Sequence();
            // The item stays inactive until this callback runs, so it is not seen sitting at the
            // spawn point during the delay.
            seq.InsertCallback(delay, () => fadeGridItem.gameObject.SetActive(true));
            seq.Insert(delay, fadeGridItem.transform.DOMove(toVector, tweenTime));
            // The item becomes matchable 0.2s before it lands; in the example above that is 1.31s.
            seq.InsertCallback(delay + tweenTime - 0.2f, () => fadeGridItem.IsAvailableToMatch = true);
            fadeGridItem.FadeFromSpawnSequence = seq;
        }
        private float GetMoveTime(float y)
        {
            // Time to travel from row y to the end of the row count, plus one row. For example,
            // with 8 rows, y 5 and speed 0.3 this gives 4 × 0.3 = 1.2s.
            return _gridItemSpeed * (_gridGameObject.GetComponent<IGridEvents>().GetGridItemPositions().GetLength(1) - y + 1);
        }
        private float GetMoveTime(float y, float moveToY)
        {
            // The +1 gives even a zero-distance move one row's time. With y 1, moveToY 4 and speed
            // 0.3 the result is 4 × 0.3 = 1.2s.
            return _gridItemSpeed * (Math.Abs(moveToY - y) + 1);
        }
        private void ConvertItem(GridItem converteditemgameobject)
        {
            // Kills every tween targeting the transform, so the pulse below does not fight an
            // earlier scale or move tween.
            DOTween.Kill(converteditemgameobject.transform);
            CollectStars(converteditemgameobject);
            ZoomPlusAnimation(converteditemgameobject.transform, 1.1f);
            var newitemgameobject = Instantiate(converteditemgameobject.GetComponent<GridItem>().MainRenderer.gameObject);
            // The ghost takes the skin's template colour for the item's Number, at alpha 0.3. It
            // is pulsed to 1.2 and then despawned after 0.26s.
            Color mainColor = _gameSkinsGameObject.GetComponent<Data.GameSkins>().CurrentSkin.GetTemplateItem(converteditemgameobject.GetComponent<GridItem>().Number).MainColor;
            mainColor.a = 0.3f;
            newitemgameobject.GetComponent<SpriteRenderer>().color = mainColor;
            newitemgameobject.transform.position = converteditemgameobject.transform.position;
            ZoomPlusAnimation(newitemgameobject.transform, 1.2f);
            StartCoroutine(RemoveAfterDelay(newitemgameobject, 0.26f));
        }
        /// <summary>
        /// Moves the item within its column to row endY; the x index is kept. The duration comes
        /// from the distance in rows, and the new sequence replaces FadeToSequence.
        /// </summary>
        private void FadeItemTo(GridItem gridItem, int endY, bool resetItem)
        {
            gridItem.KillTweens();
            int fadeX = gridItem.GridPositionIntVector2.x;
            Vector2 fadeToVector = _gridGameObject.GetComponent<IGridEvents>().GetGridItemPositions()[fadeX, endY];
            float fadeY = gridItem.GridPositionIntVector2.y;
            gridItem.FadeToSequence = DOTween.Sequence();
            gridItem.FadeToSequence.Append(gridItem.transform.DOMove(fadeToVector, GetMoveTime(fadeY, endY)));
        }
        /// <summary>
        /// Shrinks the removed item to zero over 0.32s, and slides it onto removeToGameObject when
        /// that is given. Both items are blocked from matching while this happens.
        /// </summary>
        private void RemoveItemTo(GridItem gridItemGameObject, GridItem removeToGameObject)
        {
            gridItemGameObject.IsAvailableToMatch = false;
            if (removeToGameObject != null)
            {
                removeToGameObject.IsAvailableToMatch = false;
            }
            CollectStars(gridItemGameObject);
            ZoomToZeroAnimation(gridItemGameObject.transform);

            if (removeToGameObject != null)
            {
                //если removeToGameObject == null, то убираем itemшку по месте в пустоту. Престо игра думает что она исчезла сама.
                gridItemGameObject.transform.DOMove(removeToGameObject.transform.position, 0.3f);
            }
            // Matching is turned back on after 0.3s, the length of the slide. Both items are
            // captured, so the callback reaches them even after this method returns.
            DOVirtual.DelayedCall(0.3f, () =>
            {
                gridItemGameObject.GetComponent<GridItem>().IsAvailableToMatch = true;
                if (removeToGameObject != null)
                {
                    removeToGameObject.GetComponent<GridItem>().IsAvailableToMatch = true;
                }
            });
        }
        void CollectStars(GridItem gridItem)
        {
            // Only items flagged with Star produce a flying star.
            if (gridItem.Star)
            {
                GameObject starGridObject = TrashMan.spawn(_starGameObject);
                starGridObject.transform.position = gridItem.StarGameObject.transform.position;
                Sequence starSequence = DOTween.Sequence();
                // Scales to 0.2 over 0.1s, holds it for 0.3s, then shrinks to 0.15 over 0.1s,
                // which is 0.5s in all. This runs alongside the move sequence below.
                starSequence
                    .Append(starGridObject.transform.DOScale(0.2f, 0.1f))
                    .Append(starGridObject.transform.DOScale(0.2f, 0.3f))
                    .Append(starGridObject.transform.DOScale(0.15f, 0.1f));
                // Subtracting (1,-1) puts the star one unit left and one unit up. It then flies to
                // topStarIcon, whose position is read now, when the tween is built, and is
                // despawned when the sequence completes at 1.0s.
                DOTween.Sequence()
                    .Append(starGridObject.transform.DOMove(starGridObject.transform.position - new Vector3(1f, -1f), 0.5f))
                    .SetEase(Ease.OutSine)
                    .Append(starGridObject.transform.DOMove(topStarIcon.transform.position, 0.5f))
                    .OnComplete(() => TrashMan.despawn(starGridObject));
            }
        }
        /// <summary>
        /// An overload with no delay that despawns the object at once.
        /// </summary>
        private void RemoveAfterDelay(GameObject removedGameObject)
        {
            TrashMan.despawn(removedGameObject);
        }
        /// <summary>
        /// Pulses the taken item to 1.05. A round ghost in its colour at alpha 0.3 grows and fades
        /// over it, and is despawned at 0.4s, when the fade has finished.
        /// </summary>
        private void TakeItemToHand(GridItem gridItem, int count)
        {
            ZoomPlusAnimation(gridItem.transform);

            GameObject newGameObject = CreateRoundCopyOfGridItemGameObject(gridItem.MainRenderer.gameObject);
            newGameObject.transform.SetParent(base.transform);
            Color c = newGameObject.GetComponent<SpriteRenderer>().color;
            c.a = 0.3f;
            SpriteRenderer spriteRend = newGameObject.GetComponent<SpriteRenderer>();
            spriteRend.color = c;
            newGameObject.transform.position = gridItem.transform.position;
            ZoomAndFadeAnimatiom(spriteRend);
            StartCoroutine(RemoveAfterDelay(newGameObject, 0.4f));
        }
        private void PlaceItemFromHand(GridItem gridItem, int count)
        {
            // ZoomMinusAnimation without a scale uses the same numbers as ZoomPlusAnimation: up to
            // 1.05, then back to 1.
            ZoomMinusAnimation(gridItem.transform);
        }

        private void ZoomAndFadeAnimatiom(SpriteRenderer spriteRend)
        {

            Sequence sequence = DOTween.Sequence();

            // The scale runs from 0 to 0.3s. The fade is inserted at 0.2s and lasts 0.2s, so the
            // sprite is fully transparent at 0.4s.
            sequence
                .Append(spriteRend.transform.DOScale(1.3f, 0.3f))
                .Insert(0.2f, spriteRend.DOFade(0, 0.2f));
        }

        /// <summary>
        /// A pulse to 1.05 and back to 1, 0.6s in total.
        /// </summary>
        private void ZoomPlusAnimation(Transform objectTransform)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOScale(1.05f, 0.3f))
                .Append(objectTransform.DOScale(1f, 0.3f));
        }
        private void ZoomPlusAnimation(Transform objectTransform, float scale)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOScale(scale, 0.3f))
                .Append(objectTransform.DOScale(1f, 0.3f));
        }
        /// <summary>
        /// A pulse to a given scale and back to 1; each half takes time, so the whole pulse lasts
        /// twice time.
        /// </summary>
        private void ZoomPlusAnimation(Transform objectTransform, float scale, float time)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOScale(scale, time))
                .Append(objectTransform.DOScale(1f, time));
        }
        private void ZoomMinusAnimation(Transform objectTransform)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOScale(1.05f, 0.3f))
                .Append(objectTransform.DOScale(1f, 0.3f));
        }
        private void ZoomMinusAnimation(Transform objectTransform, float scale)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOScale(scale, 0.3f))
                .Append(objectTransform.DOScale(1f, 0.3f));
        }
        /// <summary>
        /// Runs 0.32s, slightly longer than the 0.3s window in RemoveItemTo.
        /// </summary>
        private void ZoomToZeroAnimation(Transform objectTransform)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOScale(0, 0.32f));
        }
        /// <summary>
        /// Moves to the target's position as it is when this is called, over 0.3s.
        /// </summary>
        private void MoveToAnimation(Transform objectTransform, Transform moveToTransform)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOMove(moveToTransform.position, 0.3f));
        }
        private void MoveToAnimation(Transform objectTransform, Vector2 positionVector2)
        {
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(objectTransform.DOMove(positionVector2, 0.3f));
        }
        /// <summary>
        /// As a coroutine this stops if this GameObject is deactivated or destroyed before the
        /// delay ends; in that case the despawn does not happen.
        /// </summary>
        private IEnumerator RemoveAfterDelay(GameObject removedGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);
            TrashMan.despawn(removedGameObject);
        }

        /// <summary>
        /// Reactivates the object after the given delay.
        /// </summary>
        private IEnumerator ActiveAfterDelay(GameObject activeGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);
            activeGameObject.SetActive(true);
        }
        /// <summary>
        /// Deactivates the object after the given delay.
        /// </summary>
        private IEnumerator DisableAfterDelay(GameObject activeGameObject, float delay)
        {
            yield return new WaitForSeconds(delay);
            activeGameObject.SetActive(false);
        }
    }

}
