/*
 * When enabled, fills the Text on the same object with the store price of productId: the currency
 * symbol for the ISO code followed by the numeric localizedPrice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Assets.Scripts.Synonia;

namespace net.priririx.lines2k
{
	public class UIIAPPriceValue : MonoBehaviour
	{
		[SerializeField] string productId;

		[SerializeField] Purchaser purchaser;

		void OnEnable()
		{

			// IAP fiyatini main menu'de goster.

			ProductMetadata metadata = purchaser.GetMetadataByProductId(productId);

			// Without metadata, or with an empty localized price string, the text is left as it
			// is.
			if (metadata != null && !metadata.localizedPriceString.Equals(string.Empty))
			{
				Text text = GetComponent<Text>();
				text.text = CurrencyHelper.GetCurrencySymbol(metadata.isoCurrencyCode) + metadata.localizedPrice;
			}
		}
	}
}
