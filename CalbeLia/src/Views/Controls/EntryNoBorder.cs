/*
 * Declares an Entry subclass with no added members, giving it its own type.
 */
using Xamarin.Forms;

namespace CalbeLia.Views.Controls
{
	public class EntryNoBorder : Entry
	{
	}
}
