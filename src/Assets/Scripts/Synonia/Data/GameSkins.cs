/*
 * Applies the selected skin to the scene. It sets a background sprite with a pulsing scale tween,
 * the camera background colour, a shared UI material colour, the colour of the listed Text and
 * Image elements, and the undo button background. The skin is found by matching each Skin's Id
 * against ResourceManager's current skin id. ChangeSkin runs once in Start and again on every
 * ResourceManager skin-change event, which is subscribed only while the component is enabled.
 * IsAllSkinsOpen checks the shop values for every skin in the list.
 */
using DG.Tweening;
using net.priririx.lines2k;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.Synonia.Data
{
    public class GameSkins : MonoBehaviour
    {
		private const string CurrentSkinString = "CurrentSkin";

		[SerializeField]
		private Material _UiMaterial;

		[SerializeField]
		private List<GameObject> _UiElements;
		[SerializeField]
		private Image undoBGImage;

		[SerializeField]
		private Image[] powerUpImages;
		[SerializeField]
		private Image[] powerUpShadows;
		[SerializeField]
		private Image plusImage;

		[SerializeField]
		private GameObject _backgroundGameObject;
		private Sequence _backgroundSequence;

		[SerializeField]
		private List<Skin> _gameSkins = new List<Skin>();
		public List<Skin> Skins
		{
			get
			{
				return _gameSkins;
			}
		}

		/// <summary>
		/// This is a linear search for the first skin whose Id equals ResourceManager.CurrentSkin.
		/// If none matches, index 0 is kept and the first skin is returned, so the list must hold
		/// at least one skin.
		/// </summary>
		public Skin CurrentSkin
		{
			get
			{
				int currentSkinIndex = 0;
				for (int i = 0; i < _gameSkins.Count; i++)
				{
					if (_gameSkins[i].Id == ResourceManager.Instance.CurrentSkin)
					{
						currentSkinIndex = i;
						break;
					}
				}
				return _gameSkins[currentSkinIndex];
			}
		}

		private void Start()
        {
            // Change skin to player's current skin in Start method
            // because launch was in Awake method
            ChangeSkin();
        }

		private void OnEnable()
		{
			// For fix order of invocation.
			ResourceManager.Instance.OnChangeCurrentSkin += ResourceManager_OnChangeCurrentSkin;
		}

		/// <summary>
		/// The unsubscribe is skipped when ResourceManager.IsNull reports that there is no
		/// instance, so Instance is not read in that case.
		/// </summary>
		private void OnDisable()
		{
			if (!ResourceManager.IsNull)
			{
				ResourceManager.Instance.OnChangeCurrentSkin -= ResourceManager_OnChangeCurrentSkin;
			}
		}

		private void ResourceManager_OnChangeCurrentSkin(int value)
		{
			ChangeSkin();
		}

		public void ChangeSkin()
		{
			Skin skin = CurrentSkin;

			// A background tween still running from the last change is stopped first.
			if (_backgroundSequence != null) _backgroundSequence.Kill();
			// With a sprite, the object is shown, its sprite and local position are replaced, and
			// its scale tweens to BackgroundScale plus 0.2 on each axis over 0.5 s, then back over
			// 3 s. For example, scale 1 rises to 1.2 and settles at 1. Without a sprite, the
			// object shrinks to 0 over 0.3 s and is deactivated when that finishes.
			if (skin.BackgroundSprite)
			{
				_backgroundGameObject.SetActive(true);
				_backgroundGameObject.GetComponent<SpriteRenderer>().sprite = skin.BackgroundSprite;
				_backgroundGameObject.transform.localPosition = skin.BackgroundOffset;
                _backgroundSequence = DOTween.Sequence().Append(_backgroundGameObject.transform.DOScale(skin.BackgroundScale + new Vector3(0.2f, 0.2f, 0.2f), 0.5f))
                    .Append(_backgroundGameObject.transform.DOScale(skin.BackgroundScale, 3));
            }
            else
			{
                _backgroundSequence = DOTween.Sequence().Append(_backgroundGameObject.transform.DOScale(0, 0.3f))
                    .OnComplete(() => _backgroundGameObject.SetActive(false));
			}

            // The camera and shared material colours fade over 0.3 s, while the listed elements
            // below change at once.
            Camera.main.DOColor(skin.BackgroundColor, 0.3f);

            _UiMaterial.DOColor(skin.UIColor, 0.3f);

            foreach (GameObject uiGameObject in _UiElements)
            {
                // Null list entries are skipped. An element that has both a Text and an Image gets
                // the UI colour on both.
                if (uiGameObject == null)
                {
                    continue;
                }

                if (uiGameObject.GetComponent<Text>())
                {
                    uiGameObject.GetComponent<Text>().color = skin.UIColor;
                }

                if (uiGameObject.GetComponent<Image>())
                {
                    uiGameObject.GetComponent<Image>().color = skin.UIColor;
                }
            }
			// The undo background takes its own gameplay colour rather than the general UI colour.
			undoBGImage.color = skin.UIGameplayUndoColor;
		}

		/// <summary>
		/// Every skin needs a shop entry keyed "Skin_" plus its Id, such as "Skin_3" for Id 3,
		/// whose value is exactly "1". One missing or different entry makes the result false. The
		/// loop does not stop early, and an empty skin list returns true.
		/// </summary>
		public bool IsAllSkinsOpen()
		{
			bool isAllSkinsOpen = true;

			for (int i = 0; i < _gameSkins.Count; i++)
			{
				string skinId = "Skin_" + _gameSkins[i].Id;
				if (!ResourceManager.Instance.ShopSkinValues.ContainsKey(skinId) || !ResourceManager.Instance.ShopSkinValues[skinId].Equals("1"))
				{
					isAllSkinsOpen = false;
				}
			}
			return isAllSkinsOpen;
		}
    }
}
