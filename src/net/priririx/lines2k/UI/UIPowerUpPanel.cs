using System;
using Assets.Scripts.Synonia.Data;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    /// <summary>
    /// The three power-ups, paid in stars: x2 and hammer are armed for the next tapped dot,
    /// shuffle works at once. Shows their costs and pulses a button when the grid hints at it.
    /// </summary>
    public class UIPowerUpPanel : MonoBehaviour
    {
        [SerializeField] private Grid grid;
        [SerializeField] private SoundManager sound;
        [SerializeField] private RectTransform[] buttons;
        [SerializeField] private Text[] costTexts;

        private ResourceManager rm
        {
            get { return ResourceManager.Instance; }
        }

        private void OnEnable()
        {
            grid.OnNeedAnimPowerUpHint += Grid_OnNeedAnimPowerUpHint;
        }

        private void OnDisable()
        {
            if (grid != null)
                grid.OnNeedAnimPowerUpHint -= Grid_OnNeedAnimPowerUpHint;
        }

        private void Update()
        {
            costTexts[0].text = rm.X2PowerUp.Cost.ToString();
            costTexts[1].text = rm.HammerPowerUp.Cost.ToString();
            costTexts[2].text = rm.ShufflePowerUp.Cost.ToString();
        }

        public void ClickX2PowerUp(Action callback)
        {
            if (!CanPay(rm.X2PowerUp))
                return;
            rm.HammerPowerUp.IsUse = false;
            rm.X2PowerUp.IsUse = true;
            callback?.Invoke();
        }

        public void ClickHammerPowerUp(Action callback)
        {
            if (!CanPay(rm.HammerPowerUp))
                return;
            rm.X2PowerUp.IsUse = false;
            rm.HammerPowerUp.IsUse = true;
            callback?.Invoke();
        }

        /// <summary>
        /// GridInput takes the stars; the use is counted and every cost rises here, as the other
        /// two do when their dot is tapped.
        /// </summary>
        public void ClickShufflePowerUp(Action callback)
        {
            if (!CanPay(rm.ShufflePowerUp))
                return;
            grid.GetComponent<GridInput>().ShufflePowerUp();
            rm.ShufflePowerUp.Apply();
            rm.HammerPowerUp.UpCost();
            rm.X2PowerUp.UpCost();
            rm.ShufflePowerUp.UpCost();
            GameAnalytics.Instance.TrackPowerUpUse("shuffle");
            callback?.Invoke();
        }

        private bool CanPay(PowerUp powerUp)
        {
            bool canPay = rm.Stars >= powerUp.Cost;
            sound.PlaySound(canPay ? "UIClick" : "UINegativeClick");
            return canPay;
        }

        private void Grid_OnNeedAnimPowerUpHint(int index)
        {
            if (index < buttons.Length)
            {
                DOTween.Sequence()
                    .Append(buttons[index].DOScale(1.15f, 0.3f))
                    .Append(buttons[index].DOScale(1f, 0.3f));
            }
        }
    }
}
