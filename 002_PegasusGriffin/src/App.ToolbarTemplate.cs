/*
 * Builds a page template in code: a Grid whose first row is a toolbar (back icon, image, title,
 * optional user icon, menu icon), whose second row is a thin colored divider and whose star-sized
 * last row holds the page content. Label text and visibility come from template bindings, so each
 * page that applies the template supplies BackImage, TitleText, MostrarUsuario and MenuImage. Taps
 * on the three icons go to this application's back, user and menu handlers. Colors and styles are
 * read from Application.Current.Resources while the Grid is built, so those keys must already be
 * loaded.
 */
using Pegasus.Griffin.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin
{
    public partial class EvteRen : Application
    {
		/// <summary>
		/// Runs TemplateBindingExtension's ProvideValue to get a binding whose path resolves
		/// against the control that applies the template, not against its BindingContext.
		/// </summary>
		private static BindingBase CreateTemplateBinding(string path)
		{
			return ((IMarkupExtension<BindingBase>)new TemplateBindingExtension { Path = path }).ProvideValue(null);
		}

		/// <summary>
		/// Builds a new Grid on each call, so every templated page gets its own controls and tap
		/// handlers.
		/// </summary>
		private object LoadDataTemplate()
		{
			// Rows are toolbar, a 3-unit divider and the remaining height for content. Zero
			// spacing keeps the divider flush against the toolbar and the content.
			Grid grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = (Color)Application.Current.Resources["FormFondo"],
				ColumnSpacing = 0,
				RowSpacing = 0,
				RowDefinitions = {
									new RowDefinition { Height = Constantes.Size40 },
									new RowDefinition { Height = new GridLength(3) },
									new RowDefinition { Height = GridLength.Star },
								 },
				ColumnDefinitions = {
										new ColumnDefinition { Width = Constantes.Size50 },
										new ColumnDefinition { Width = Constantes.Size20 },
										new ColumnDefinition { Width = GridLength.Star },
										new ColumnDefinition { Width = Constantes.Size40 },
										new ColumnDefinition { Width = Constantes.Size50 },
									},
			};

			Label label = new Label
			{
				Style = Application.Current.Resources["FormIconStyle"] as Style,
				FontSize = Constantes.Size24,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = Constantes.M_xy_10_5
			};
			// The back glyph comes from the templated page, so each page can choose its own icon.
			label.SetBinding(Label.TextProperty, CreateTemplateBinding("BackImage"));
			Grid.SetColumn(label, 0);
			Grid.SetRow(label, 0);

			TapGestureRecognizer back_tapped = new TapGestureRecognizer();
			back_tapped.Tapped += OnBackButtonPressed;
			label.GestureRecognizers.Add(back_tapped);

			grid.Children.Add(label);

			Image image = new Image
			{
				Source = "IconActionBar.png",
				HorizontalOptions = LayoutOptions.Start,
				Margin = Constantes.M_5
			};
			// The image and the title share column 2. The title's left margin keeps its text clear
			// of the image.
			Grid.SetColumn(image, 2);
			Grid.SetRow(image, 0);
			grid.Children.Add(image);

			Label label1 = new Label
			{
				FontSize = Constantes.Size14,
				TextColor = (Color)Application.Current.Resources["FormTexto2"],
				VerticalTextAlignment = TextAlignment.Center,
				Margin = Constantes.M_all_45_0_0_0,
				FontAttributes = FontAttributes.Bold
			};
			label1.SetBinding(Label.TextProperty, CreateTemplateBinding("TitleText"));
			Grid.SetColumn(label1, 2);
			Grid.SetRow(label1, 0);

			grid.Children.Add(label1);

			Label user = new Label
			{
				Text = "\uF007",
				Style = Application.Current.Resources["FormIconStyle"] as Style,
				FontSize = Constantes.Size24,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = Constantes.M_5
			};
			Grid.SetColumn(user, 3);
			Grid.SetRow(user, 0);

			// Only visibility is bound here; the glyph text is fixed in the initializer above.
			user.SetBinding(Label.IsVisibleProperty, CreateTemplateBinding("MostrarUsuario"));

			TapGestureRecognizer user_tapped = new TapGestureRecognizer();
			user_tapped.Tapped += OnUserButtonPressed;
			user.GestureRecognizers.Add(user_tapped);

			grid.Children.Add(user);

			Label menu = new Label
			{
				Style = Application.Current.Resources["FormIconStyle"] as Style,
				FontSize = Constantes.Size24,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Margin = Constantes.M_all_5_5_10_5
			};
			menu.SetBinding(Label.TextProperty, CreateTemplateBinding("MenuImage"));
			Grid.SetColumn(menu, 4);
			Grid.SetRow(menu, 0);

			TapGestureRecognizer menu_tapped = new TapGestureRecognizer();
			menu_tapped.Tapped += OnMenuButtonPressed;
			menu.GestureRecognizers.Add(menu_tapped);
			grid.Children.Add(menu);

			BoxView boxView = new BoxView
			{
				BackgroundColor = (Color)Application.Current.Resources["MenuAmarillo"]
			};
			Grid.SetColumn(boxView, 0);
			Grid.SetRow(boxView, 1);
			// Spanning all five columns makes the divider cross the full width.
			Grid.SetColumnSpan(boxView, 5);
			grid.Children.Add(boxView);

			// Shows the templated page's own Content in the star-sized last row.
			ContentPresenter contentPresenter = new ContentPresenter
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(contentPresenter, 0);
			Grid.SetRow(contentPresenter, 2);
			Grid.SetColumnSpan(contentPresenter, 5);
			grid.Children.Add(contentPresenter);

			return grid;
		}
	}
}
