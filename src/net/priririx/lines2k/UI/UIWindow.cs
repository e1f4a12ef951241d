using UnityEngine;

namespace net.priririx.lines2k.UI
{
	/// <summary>
	/// All UI windows should inherit from this class. Defines some of the logic, contains some basic
	/// properties.
	/// </summary>
	public class UIWindow : MonoBehaviour
	{
	    
		/// <summary>
	    /// Cached reference the the transform component
	    /// </summary>
	    private RectTransform rectTr;
		public RectTransform RectTr
		{
			get
			{
				// Unity's null check also treats a destroyed component as null, so a lost
				// reference is fetched again.
				if(rectTr == null)
				{
					rectTr = GetComponent<RectTransform>();
				}
				return rectTr;
			}
		}

		/// <summary>
		/// Returns true if the window's own game object is active
		/// </summary>
		public bool ActiveSelf { get { return gameObject.activeSelf; } }

	    /// <summary>
	    /// gets and caches canvas group.
	    /// </summary>
	    private CanvasGroup canvasGroup;
	    public CanvasGroup CanvasGr
	    {
		    get
		    {
			    if (canvasGroup == null)
			    {
				    // Stays null without a CanvasGroup, so every read searches again.
				    canvasGroup = GetComponent<CanvasGroup>();
			    }
			    return canvasGroup;
		    }
	    }

		public void SetActive(bool isActive)
		{
			gameObject.SetActive(isActive);
		}
	}
}
