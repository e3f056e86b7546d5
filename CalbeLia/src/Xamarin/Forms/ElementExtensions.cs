/*
 * Walks the Parent chain of Xamarin.Forms elements to find a laid-out ancestor view, an ancestor
 * of a given type, or a position summed over ancestors.
 */
namespace Xamarin.Forms
{
    public static class ElementExtensions
    {
        /// <summary>
        /// Gets the VisualElement or Null for the Element provided.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static VisualElement GetParentView(this Element element)
        {
            var parent = element;

            VisualElement view = null;

            if (parent != null)
            {
                // Always moves up at least once, then climbs past VisualElement ancestors whose
                // Width is not positive. It stops at a non-visual parent (returning null), at a
                // positive width, or at an ancestor with no parent. For example, a StackLayout of
                // width 0 inside a Grid of width 320 yields the Grid.
                do
                {
                    parent = parent.Parent;
                    view = parent as VisualElement;
                }
                while (view != null && view.Width <= 0 && parent.Parent != null);
            }

            return view;
        }

        /// <summary>
        /// Gets the absolute Point Location of this VisualElement
        /// within its root ContentPage (typically).
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static Point GetAbsoluteLocation(this VisualElement e)
        {
            var rtn = new Point();
            // Adds X and Y of the element and each VisualElement ancestor, so X 10 inside a layout
            // at X 20 gives 30.
            for (Element elem = e; elem != null; elem = elem.Parent)
            {
                var ve = elem as VisualElement;
                if (ve != null)
                {
                    rtn.X += ve.X;
                    rtn.Y += ve.Y;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Gets the nearest ancestor of start that is a T, or null when there is none.
        /// </summary>
        public static T GetParent<T>(this Element self, Element start) where T : Element
        {
            // Starts at start's parent, so start itself is never returned, and a null start
            // returns null.
            for (var parent = start?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
