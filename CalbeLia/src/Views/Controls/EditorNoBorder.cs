/*
 * Declares an Editor subclass with no added members, giving it its own type.
 */
using Xamarin.Forms;

namespace CalbeLia.Views.Controls
{
	public class EditorNoBorder : Editor
	{
	}
}
