/*
 * Draws one grid cell: UpdateValues stores the skin and number, writes the formatted number, and
 * colours the text and each graphic from the skin's template for that number.
 */
using Assets.Scripts.Synonia.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.priririx.lines2k.UI
{
	public class UIGridItem : MonoBehaviour
	{
		[SerializeField] GameObject container;
		[SerializeField] Image[] graphics;
		[SerializeField] TextMeshProUGUI numberText;
		[SerializeField] RectTransform rectTr;

		int number;
		Skin skin;

		public RectTransform RectTr
		{
			get
			{
				return rectTr;
			}
		}

		public int Number
		{
			get
			{
				return number;
			}
		}

		public void UpdateValues(Skin skin, int number)
		{

			this.skin = skin;
			this.number = number;

			numberText.text = Helpers.FormatGameNumber(number);

			UpdateCurrentColor();
		}

		void UpdateCurrentColor()
		{
			TemplateItem item = skin.GetTemplateItem(number);
			numberText.color = item.TextColor;

			// The loop length comes from the template, so graphics needs at least as many entries
			// as item.GraphicColors; any extra graphics keep their colour.
			for (int i = 0; i < item.GraphicColors.Length; i++)
			{
				graphics[i].color = item.GraphicColors[i].Color;
			}
		}
	}
}
