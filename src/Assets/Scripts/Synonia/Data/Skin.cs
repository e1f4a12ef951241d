/*
 * Holds the settings of one look of the game, filled in the Unity inspector through the serialized
 * private fields and handed out by read-only properties: UI and background colours, background
 * sprite placement, the board and UI dot prefabs, and a list of colour templates. GetTemplateItem
 * maps a dot number onto that list by its base-2 logarithm, and each TemplateItem carries a main
 * colour, a text colour and one colour per graphic of the dot.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Synonia.Grid;
using net.priririx.lines2k.UI;
using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    /// <summary>
    /// A look of the game: colours of the UI and background, the dot prefabs, and one template of
    /// colours per dot number (2, 4, 8, ...).
    /// </summary>
    [Serializable]
    public class Skin
    {
        [SerializeField] private int _id;
        [SerializeField] private string _name;
        [SerializeField] private Color _uiColor;
        [SerializeField] private Color _uiGameplayUndoColor;
        [SerializeField] private Color _uiShopTitleColor;
        [SerializeField] private Color _backgroundColor;
        [SerializeField] private Sprite _backgroundSprite;
        [SerializeField] private Vector3 _backgroundOffset;
        /// <summary>
        /// Defaults to unit scale, so a skin that leaves it unset keeps the background at its own
        /// size.
        /// </summary>
        [SerializeField] private Vector3 _backgroundScale = Vector3.one;
        [SerializeField] private GridItem _itemPrefab;
        [SerializeField] private UIGridItem _uiItemPrefab;
        [SerializeField] private List<TemplateItem> _templateItems = new List<TemplateItem>();

        public int Id { get { return _id; } }
        public string Name { get { return _name; } }
        public Color UIColor { get { return _uiColor; } }
        public Color UIGameplayUndoColor { get { return _uiGameplayUndoColor; } }
        public Color UIShopTitleColor { get { return _uiShopTitleColor; } }
        public Color BackgroundColor { get { return _backgroundColor; } }
        public Sprite BackgroundSprite { get { return _backgroundSprite; } }
        public Vector3 BackgroundOffset { get { return _backgroundOffset; } }
        public Vector3 BackgroundScale { get { return _backgroundScale; } }
        public GridItem ItemPrefab { get { return _itemPrefab; } }
        public UIGridItem UIItemPrefab { get { return _uiItemPrefab; } }

        /// <summary>
        /// Template i serves the number 2^(i+1); numbers past the last template use the last one.
        /// </summary>
        public TemplateItem GetTemplateItem(int number)
        {
            // Rounded log2 minus one, clamped into the list: 2 gives 0, 8 gives 2, 6 also gives 2
            // (log2 about 2.58 rounds to 3), and 2048 gives 10 or the last index if the list is
            // shorter. Numbers below 2 count as 2. The list needs at least one template, since an
            // empty one yields index -1.
            int index = Mathf.Clamp(Mathf.RoundToInt(Mathf.Log(Mathf.Max(number, 2), 2)) - 1, 0, _templateItems.Count - 1);
            return _templateItems[index];
        }
    }

    [Serializable]
    public class TemplateItem
    {
        [SerializeField] private Color _mainColor;
        [SerializeField] private Color _textColor;
        [SerializeField] private GraphicColor[] _graphicColors;

        public Color MainColor { get { return _mainColor; } }
        public Color TextColor { get { return _textColor; } }
        public GraphicColor[] GraphicColors { get { return _graphicColors; } }
    }

    /// <summary>
    /// The colour of one graphic of a dot.
    /// </summary>
    [Serializable]
    public class GraphicColor
    {
        [SerializeField] private Color _color;

        public Color Color { get { return _color; } }
    }
}
