/*
 * Shows one letter tile whose background switches between an active and an inactive colour, either
 * at once or, for a new activation, with a delayed shine and pop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
    public class UILetter : MonoBehaviour
    {
        [SerializeField] Text letter;
        [SerializeField] Image bg;
        /// <summary>
        /// Last state applied. AnimUpdateColor compares against it before SetActive overwrites it,
        /// which is how a repeated activation is told apart from a new one.
        /// </summary>
        bool isActive;
        Sequence shineAnim;

        readonly Color32 activeColor = new Color32(230, 79, 98, 255);
        readonly Color32 deactiveColor = new Color32(167, 167, 167, 255);
        
        public void Set(char letter, bool isActive)
        {
            this.letter.text = letter.ToString();
            this.isActive = isActive;
            
            UpdateColor(isActive);
        }
    
        public void SetActive(bool isActive, bool isAnimUpdateColor = false)
        {
            if (isAnimUpdateColor)
            {
                AnimUpdateColor(isActive);
            }
            else
            {
                UpdateColor(isActive);
            }
            
            this.isActive = isActive;
        }

        // degistiriliyor anim ile
        private void AnimUpdateColor(bool isActive)
        {
            if (isActive)
            {
                // A new activation waits 0.8 seconds, then fades the background to the active
                // colour over 0.5 seconds. Meanwhile the tile grows to 1.05 by 1.05 seconds and
                // shrinks back to 1 between 1.15 and 1.4 seconds.
                if (this.isActive != isActive)
                {
                    // shine anim olacak renk degistirilecek
                    shineAnim = DOTween.Sequence();
                    shineAnim.Insert(0.8f, bg.DOColor(activeColor, 0.5f));
                    shineAnim.Insert(0.8f, this.transform.DOScale(1.05f, 0.25f));
                    shineAnim.Insert(1.05f + 0.1f, this.transform.DOScale(1f, 0.25f));
                }
                else
                {
                    // zaten aktif, anim degistirilmeyecek
                    bg.color = activeColor;
                }
                
            }
            else
            {
                // Kill(true) completes the shine first, leaving the scale at 1; the inactive
                // colour set next overrides the colour it ends on.
                if (shineAnim != null) shineAnim.Kill(true);
                bg.color = deactiveColor;
            }
        }

        private void UpdateColor(bool isActive)
        {
            if (isActive)
            {
                bg.color = activeColor;
            }
            else
            {
                // A shine still pending from an earlier activation must not recolour it later.
                if (shineAnim != null) shineAnim.Kill(true);
                bg.color = deactiveColor;
            }
        }
    }
}
