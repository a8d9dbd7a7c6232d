/*
 * Builds the list cell for one bound item: its NumeroMatricula text, a tappable icon wired to
 * QuitarMatricula, and a thin separator line below both. Styles and colours are looked up through
 * BuscarRecurso, which checks the page's resources before the application's, so a page key shadows
 * an app-wide key with the same name.
 */
using Pegasus.Griffin.Controls;
using Xamarin.Forms;

namespace Pegasus.Griffin.Views
{
	public partial class ComprarAbonoMensual : ToolbarPage
	{
		private ViewCell CrearCeldaMatricula()
		{
			var NumeroMatriculaBuilder = new Label
			{
				Style = (Style)BuscarRecurso("FormLabelStyle"),
				VerticalOptions = LayoutOptions.Center,
				Margin = Constantes.M_xy_10_2
			};
			NumeroMatriculaBuilder.SetBinding(Label.TextProperty, "NumeroMatricula");
			NumeroMatriculaBuilder.SetValue(Grid.RowProperty, 0);
			NumeroMatriculaBuilder.SetValue(Grid.ColumnProperty, 0);

			var QuitarMatriculaBuilder = new IndexLabel
			{
				Text = "\uF2ED",
				Style = (Style)BuscarRecurso("FormIconStyle"),
				FontSize = Constantes.Size24,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Margin = Constantes.M_xy_10_2
			};
			// The icon is both shown and enabled only while the item's NoSuplemento is true, so
			// hidden rows can't be tapped.
			QuitarMatriculaBuilder.SetBinding(VisualElement.IsVisibleProperty, "NoSuplemento");
			QuitarMatriculaBuilder.SetBinding(VisualElement.IsEnabledProperty, "NoSuplemento");
			QuitarMatriculaBuilder.SetValue(Grid.RowProperty, 0);
			QuitarMatriculaBuilder.SetValue(Grid.ColumnProperty, 1);
			// Every row shares the same Tapped handler, so the item's Id is bound onto the icon to
			// tell rows apart.
			QuitarMatriculaBuilder.SetBinding(IndexLabel.IndexIdProperty, "Id");

			var QuitarMatriculaTap = new TapGestureRecognizer();
			QuitarMatriculaTap.Tapped += QuitarMatricula;
			QuitarMatriculaBuilder.GestureRecognizers.Add(QuitarMatriculaTap);

			var SeparadorBuilder = new BoxView
			{
				BackgroundColor = (Color)BuscarRecurso("FormSeparador")
			};
			SeparadorBuilder.SetValue(Grid.RowProperty, 1);
			SeparadorBuilder.SetValue(Grid.ColumnProperty, 0);
			// The separator spans both columns so the line runs under the text and the icon.
			SeparadorBuilder.SetValue(Grid.ColumnSpanProperty, 2);

			var MatriculaGrid = new Grid
			{
				BackgroundColor = (Color)BuscarRecurso("FormLista"),
				RowSpacing = 0,
				RowDefinitions =
				{
					new RowDefinition
					{
						// The text row takes all remaining height, and the second row keeps a
						// fixed height for the separator.
						Height = new GridLength(1,GridUnitType.Star)
					},
					new RowDefinition
					{
						Height = Constantes.Size2,
					}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						Width = new GridLength(1,GridUnitType.Star)
					},
					new ColumnDefinition
					{
						Width = Constantes.Size50,
					}
				},
				Children =
				{
					NumeroMatriculaBuilder,
					QuitarMatriculaBuilder,
					SeparadorBuilder
				}
			};

			return new ViewCell
			{
				View = MatriculaGrid
			};
		}

		private object BuscarRecurso(string clave)
		{
			if (Resources != null && Resources.TryGetValue(clave, out var valor))
				return valor;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(clave, out valor))
				return valor;
			// Returns null when the key is in neither dictionary. The Style casts pass null
			// through, but the Color casts need the key to exist.
			return null;
		}
	}
}
