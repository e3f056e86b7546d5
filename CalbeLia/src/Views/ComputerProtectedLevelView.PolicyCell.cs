/*
 * Builds in code the list cell for one backup policy: a status icon stack beside a column of bound
 * text. Every binding reads the cell's binding context (Name, PolicyTypeId, WarningThresholdHours,
 * IsWithinThreshold, PathListText). IsWithinThreshold drives two pairs: the success icon and
 * threshold text bind it directly, while the attention icon and exceeded text bind it through
 * NegativeBooleanConverter. Styles, colours and converters come from FindResource, which checks
 * page resources before application resources.
 */
using CalbeLia.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalbeLia.Views
{
	public partial class ComputerProtectedLevelView : CustomToolbarContentPage
	{
		private ViewCell CreatePolicyCell ()
		{
			var policyLabel = new Label
			{
				StyleId = "PolicyLabel",
				Style = FindResource<Style> ("CalendarIcon")
			};

			var circleLabel = new Label
			{
				Style = FindResource<Style> ("AttentionOverlayIcon"),
				Text = "circle",
				TextColor = FindResource<Color> ("Color_Background")
			};
			// The circle in the background colour sits at the same offset as the status icons,
			// giving them a backdrop.
			PositionOverlay (circleLabel, policyLabel);

			var attentionLabel = new Label
			{
				Style = FindResource<Style> ("AttentionOverlayIcon")
			};
			attentionLabel.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("IsWithinThreshold", converter: FindResource<IValueConverter> ("NegativeBooleanConverter")));
			PositionOverlay (attentionLabel, policyLabel);

			var successLabel = new Label
			{
				Style = FindResource<Style> ("SuccessOverlayIcon")
			};
			successLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsWithinThreshold"));
			PositionOverlay (successLabel, policyLabel);

			// A RelativeLayout lets the overlays be placed relative to policyLabel. Zero grow and
			// shrink keep the icon at its natural size while the details column takes the rest of
			// the row.
			Layout<View> iconLayout = new RelativeLayout ();
			FlexLayout.SetShrink (iconLayout, 0f);
			FlexLayout.SetGrow (iconLayout, 0f);
			// Later children draw on top, so this order keeps the circle beneath the attention and
			// success icons.
			iconLayout.Children.Add (policyLabel);
			iconLayout.Children.Add (circleLabel);
			iconLayout.Children.Add (attentionLabel);
			iconLayout.Children.Add (successLabel);

			var nameLabel = new Label
			{
				Style = FindResource<Style> ("ListItemHeadingStyle")
			};
			nameLabel.SetBinding (Label.TextProperty, new Binding ("Name"));

			var policyTypeLabel = new Label
			{
				Style = FindResource<Style> ("ListItemTextStyle")
			};
			policyTypeLabel.SetBinding (Label.TextProperty,
				new Binding ("PolicyTypeId", converter: FindResource<IValueConverter> ("PolicyTypeIdForDisplayConverter")));

			var thresholdLabel = new Label
			{
				Style = FindResource<Style> ("ListItemTextStyle")
			};
			// The converter turns the hour count into display text before stringFormat wraps it in
			// the sentence.
			thresholdLabel.SetBinding (Label.TextProperty,
				new Binding ("WarningThresholdHours",
					converter: FindResource<IValueConverter> ("HoursForDisplayConverter"),
					stringFormat: "Flag after {0} without a backup"));
			thresholdLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsWithinThreshold"));

			var exceededLabel = new Label
			{
				Style = FindResource<Style> ("ListItemTextStyle"),
				TextColor = FindResource<Color> ("Color_Error")
			};
			exceededLabel.SetBinding (Label.TextProperty,
				new Binding ("WarningThresholdHours",
					converter: FindResource<IValueConverter> ("HoursForDisplayConverter"),
					stringFormat: "Backups have exceeded {0} threshold"));
			exceededLabel.SetBinding (VisualElement.IsVisibleProperty,
				new Binding ("IsWithinThreshold", converter: FindResource<IValueConverter> ("NegativeBooleanConverter")));

			var pathListLabel = new Label
			{
				Style = FindResource<Style> ("FileList")
			};
			pathListLabel.SetBinding (Label.TextProperty, new Binding ("PathListText"));

			var detailsLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Margin = new Thickness (5, 0, 0, 0),
				Spacing = 0
			};
			FlexLayout.SetShrink (detailsLayout, 1f);
			FlexLayout.SetGrow (detailsLayout, 1f);
			// Size changes of the details column are passed to the page's StackLayout_SizeChanged
			// handler.
			detailsLayout.SizeChanged += StackLayout_SizeChanged;
			detailsLayout.Children.Add (nameLabel);
			detailsLayout.Children.Add (policyTypeLabel);
			detailsLayout.Children.Add (thresholdLabel);
			detailsLayout.Children.Add (exceededLabel);
			detailsLayout.Children.Add (pathListLabel);

			var rowLayout = new FlexLayout
			{
				Direction = FlexDirection.Row,
				Wrap = FlexWrap.NoWrap,
				JustifyContent = FlexJustify.Start,
				AlignItems = FlexAlignItems.Center,
				Margin = new Thickness (10)
			};
			rowLayout.Children.Add (iconLayout);
			rowLayout.Children.Add (detailsLayout);

			var separator = new BoxView
			{
				Style = FindResource<Style> ("Separator")
			};

			var cellLayout = new StackLayout
			{
				Spacing = 0
			};
			cellLayout.Children.Add (rowLayout);
			cellLayout.Children.Add (separator);

			// A disabled cell cannot be selected or tapped, so the row only displays data.
			return new ViewCell
			{
				IsEnabled = false,
				View = cellLayout
			};
		}

		private static void PositionOverlay (View overlay, View anchor)
		{
			// The overlay is placed at 70% of the anchor's size. For example, a 40×40 icon puts it
			// at (28, 28), near the lower right.
			RelativeLayout.SetYConstraint (overlay, Constraint.RelativeToView (anchor, (parent, view) => view.Height * 0.7));
			RelativeLayout.SetXConstraint (overlay, Constraint.RelativeToView (anchor, (parent, view) => view.Width * 0.7));
		}

		private T FindResource<T> (string key)
		{
			// Page resources win over application resources. If the key is missing from both, the
			// application indexer throws. A value of the wrong type makes the cast throw.
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
	}
}
