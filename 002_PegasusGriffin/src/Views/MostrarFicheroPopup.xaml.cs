/*
 * Shows text in a popup: the title and data are joined, turned into a stack of views by
 * EscritorFicheros, restyled, given a tappable close label and placed in a scroll view inside
 * MainFrame.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MostrarFicheroPopup : Rg.Plugins.Popup.Pages.PopupPage
	{
		public MostrarFicheroPopup(string datos,string titulo)
		{
			InitializeComponent();
			// InitializeComponent must run first, since LeerArchivo writes into MainFrame, which
			// the XAML defines.
			LeerArchivo(datos, titulo);
		}

		protected void LeerArchivo(string datos, string titulo)
		{
			EscritorFicheros escritorFicheroConFormato = new EscritorFicheros();
			ScrollView sv = new ScrollView();
			// The title goes first, behind the "[1]" prefix and on its own line, so it is
			// formatted together with the data.
			datos = "[1]" + titulo + Environment.NewLine + datos;
			StackLayout MyStackLayout = escritorFicheroConFormato.FormatearTexto(datos);
			MyStackLayout.Margin = Constantes.M_xy_20_2;

			foreach (View Child in MyStackLayout.Children)
			{
				if (Child is Label)
				{
					Label temp = (Label)Child;
					// Only labels exactly at Size10 are enlarged to Size11 and lose their margin;
					// every other child keeps the formatter's styling.
					if (temp.FontSize == Constantes.Size10)
					{
						temp.Margin = 0;
						temp.FontSize = Constantes.Size11;

					}
					
				}
			}
			Label Boton = new Label
			{
				Text = Language.Cerrar.ToUpper(),
				Style = (Style)Xamarin.Forms.Application.Current.Resources["FormLabelStyle"],
				Margin = Constantes.M_xy_0_10,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				FontAttributes = Xamarin.Forms.FontAttributes.Bold,
				FontSize = Constantes.Size14,
			};

			var tapGestureRecognizer = new TapGestureRecognizer();
			// Tapping the label closes the topmost popup with animation.
			tapGestureRecognizer.Command = new Command(() => {
				PopupNavigation.Instance.PopAsync(true);
			});

			Boton.GestureRecognizers.Add(tapGestureRecognizer);
			MyStackLayout.Children.Add(Boton);
			sv.Content = MyStackLayout;
			MainFrame.Content = sv;
		}
	}
}
