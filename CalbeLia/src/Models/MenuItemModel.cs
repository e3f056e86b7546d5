/*
 * One menu entry: a title, an icon glyph and a view-model type, the kind NavigateFromMenuAsync
 * takes.
 */
using System;

namespace CalbeLia.Models
{
    public class MenuItemModel
    {
        public string Title { get; set; }
        /// <summary>
        /// FontAwesome glyph.
        /// </summary>
        public string Icon { get; set; }
        public Type ViewModelType { get; set; }
    }
}
