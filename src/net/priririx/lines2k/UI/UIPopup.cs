/*
 * Popup window type whose show and hide hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;

namespace net.priririx.lines2k.UI
{
    public class UIPopup : UIWindow
    {
        public virtual void OnShowPopup()
        {
        }

        public virtual void OnHidePopup()
        {
        }
    }
}
