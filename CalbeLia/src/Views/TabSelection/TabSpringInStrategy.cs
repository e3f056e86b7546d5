/*
 * Slides a highlight bar under whichever tab is tapped, using spring-in easing.
 */
using System;

using Xamarin.Forms;

namespace CalbeLia.Views.TabSelection
{
	public class TabSpringInStrategy : ITabSelectionStrategy
	{
		public void Setup(VisualElement view, BoxView tabHighlightBar, params Grid[] tabs)
		{
			double tabWidth = 0;
			view.SizeChanged += (s, e) =>
			{
				// This is recomputed on every resize, so a tap before the first SizeChanged
				// translates by zero.
				tabWidth = (view.Width / tabs.Length);
				tabHighlightBar.WidthRequest = tabWidth;
			};

			foreach (var tab in tabs)
			{
				var currentTab = tab;
				currentTab.GestureRecognizers.Add(new TapGestureRecognizer
				{
					Command = new AsyncCommand(async () =>
					{
						// The tab's grid column is its index, so column 2 at width 100 moves the
						// bar to 200.
						var index = Grid.GetColumn(currentTab);
						await tabHighlightBar.TranslateTo(index * tabWidth, 0, 250, Easing.SpringIn);
					})
				});
			}
		}
	}
}
