/*
 * Builds the registration form in code as a vertical stack of labels, text entries, a date picker,
 * three combo boxes, two checkbox rows and a save button, all inside a ScrollView. Label texts
 * bind to the binding context's Recursos indexer. Inputs bind two-way to its properties by name.
 * Styles and colours come from BuscarRecurso.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;
using Xamarin.Forms;

namespace Pegasus.Griffin.Views
{
	public partial class Registro : ToolbarPage
	{
		FormRoundEntry NombreEntry;
		FormRoundEntry ApellidoEntry;
		FormRoundEntry NIFEntry;
		FormRoundEntry TelefonoEntry;
		FormRoundEntry MailEntry;
		FormRoundEntry MailConfEntry;
		FormRoundEntry ContrasenaEntry;
		FormRoundEntry ContrasenaConfEntry;
		FormComboBox PaisPicker;
		FormComboBox ProvinciaPicker;
		FormComboBox PuebloPicker;
		FormRoundEntry CPEntry;
		RoundButton GuardarBtn;

		private void InitializeComponent()
		{
			var formulario = new StackLayout
			{
				BackgroundColor = (Color)BuscarRecurso("FormFondo"),
				Padding = Constantes.M_all_20_0_20_20,
				Spacing = 0
			};

			formulario.Children.Add(new FormTitulo());

			formulario.Children.Add(CrearEtiqueta("Registro_Nombre", "FormLabelStyle"));
			NombreEntry = CrearEntrada("NombreCliente", null);
			formulario.Children.Add(NombreEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_Apellido", "FormLabelStyle"));
			ApellidoEntry = CrearEntrada("ApellidoCliente", null);
			formulario.Children.Add(ApellidoEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_NIF", "FormLabelStyle"));
			NIFEntry = CrearEntrada("NIFCliente", "Registro_NIFPlaceholder");
			formulario.Children.Add(NIFEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_Fecha", "FormLabelStyle"));
			var fechaPicker = new FormRoundDatePicker();
			fechaPicker.SetBinding(DatePicker.MaximumDateProperty, "FechaMaxima");
			fechaPicker.TextColor = (Color)BuscarRecurso("FormTexto2");
			fechaPicker.Style = (Style)BuscarRecurso("FormDatePickerStyle");
			fechaPicker.SetBinding(DatePicker.DateProperty, "FechaNacimiento", BindingMode.TwoWay);
			fechaPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
			formulario.Children.Add(fechaPicker);

			formulario.Children.Add(CrearEtiqueta("Registro_Telefono", "FormLabelStyle"));
			TelefonoEntry = CrearEntrada("TelefonoCliente", "Registro_TelPlaceholder");
			TelefonoEntry.Keyboard = Keyboard.Numeric;
			formulario.Children.Add(TelefonoEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_Mail", "FormLabelStyle"));
			MailEntry = CrearEntrada("EmailCliente", "Registro_MailPlaceholder");
			MailEntry.Keyboard = Keyboard.Email;
			formulario.Children.Add(MailEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_MailConfirmacion", "FormLabelStyle"));
			MailConfEntry = CrearEntrada("ConfirmaEmail", "Registro_MailPlaceholder");
			MailConfEntry.Keyboard = Keyboard.Email;
			formulario.Children.Add(MailConfEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_Contrasena", "FormLabelStyle"));
			ContrasenaEntry = CrearEntrada("ContrasenaCliente", null);
			ContrasenaEntry.IsPassword = true;
			formulario.Children.Add(ContrasenaEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_ContraConfirmacion", "FormLabelStyle"));
			ContrasenaConfEntry = CrearEntrada("ConfirmaContrasena", null);
			ContrasenaConfEntry.IsPassword = true;
			formulario.Children.Add(ContrasenaConfEntry);

			formulario.Children.Add(CrearEtiqueta("Registro_InfoCiudad", "FormTextStyle"));

			formulario.Children.Add(CrearEtiqueta("Registro_Pais", "FormLabelStyle"));
			PaisPicker = CrearComboBox("Pais");
			formulario.Children.Add(PaisPicker);

			formulario.Children.Add(CrearEtiqueta("Registro_Provincia", "FormLabelStyle"));
			ProvinciaPicker = CrearComboBox("Provincia");
			formulario.Children.Add(ProvinciaPicker);

			formulario.Children.Add(CrearEtiqueta("Registro_Ciudad", "FormLabelStyle"));
			PuebloPicker = CrearComboBox("Ciudad");
			formulario.Children.Add(PuebloPicker);

			formulario.Children.Add(CrearEtiqueta("Registro_CodigoPostal", "FormLabelStyle"));
			CPEntry = CrearEntrada("CodigoPostal", null);
			formulario.Children.Add(CPEntry);

			var filaTerminos = CrearFila();
			filaTerminos.Children.Add(CrearCasilla("AceptarTerminos"));
			var condiciones1 = CrearEtiqueta("Registro_Condiciones1", "FormTextStyle");
			condiciones1.VerticalOptions = LayoutOptions.Center;
			filaTerminos.Children.Add(condiciones1);
			var condiciones2 = CrearEtiqueta("Registro_Condiciones2", "FormTextStyle");
			condiciones2.TextColor = (Color)BuscarRecurso("Enlace");
			condiciones2.VerticalOptions = LayoutOptions.Center;
			condiciones2.TextDecorations = TextDecorations.Underline;
			condiciones2.FontAttributes = FontAttributes.Bold;
			var toqueTerminos = new TapGestureRecognizer();
			toqueTerminos.Tapped += MostrarTerminos;
			condiciones2.GestureRecognizers.Add(toqueTerminos);
			filaTerminos.Children.Add(condiciones2);
			formulario.Children.Add(filaTerminos);

			var filaPublicidad = CrearFila();
			filaPublicidad.Children.Add(CrearCasilla("AceptarPublicidad"));
			var publicidad = CrearEtiqueta("Registro_Publicidad", "FormTextStyle");
			publicidad.VerticalOptions = LayoutOptions.Center;
			filaPublicidad.Children.Add(publicidad);
			formulario.Children.Add(filaPublicidad);

			GuardarBtn = new RoundButton();
			GuardarBtn.SetBinding(Button.TextProperty, "Recursos[Registro_Guardar]");
			GuardarBtn.Style = (Style)BuscarRecurso("BotonStyle");
			GuardarBtn.Clicked += GuardarBtnClicked;
			formulario.Children.Add(GuardarBtn);

			Content = new ScrollView { Content = formulario };
		}

		private object BuscarRecurso(string clave)
		{
			// Page resources are checked first, so the page can override an application key. If
			// neither dictionary has the key, the application indexer throws.
			if (Resources != null && Resources.TryGetValue(clave, out object valor))
				return valor;
			return Application.Current.Resources[clave];
		}

		private Label CrearEtiqueta(string recurso, string estilo)
		{
			var etiqueta = new Label();
			// For example, "Registro_Nombre" becomes the indexer path "Recursos[Registro_Nombre]".
			etiqueta.SetBinding(Label.TextProperty, "Recursos[" + recurso + "]");
			etiqueta.Style = (Style)BuscarRecurso(estilo);
			return etiqueta;
		}

		private FormRoundEntry CrearEntrada(string propiedad, string recursoPlaceholder)
		{
			var entrada = new FormRoundEntry();
			entrada.Style = (Style)BuscarRecurso("FormEntryStyle");
			// A null key leaves the placeholder unbound.
			if (recursoPlaceholder != null)
				entrada.SetBinding(Entry.PlaceholderProperty, "Recursos[" + recursoPlaceholder + "]");
			entrada.SetBinding(Entry.TextProperty, propiedad, BindingMode.TwoWay);
			return entrada;
		}

		private FormComboBox CrearComboBox(string propiedad)
		{
			var combo = new FormComboBox();
			combo.Style = (Style)BuscarRecurso("FormComboBoxStyle");
			// The bound property holds the selected position, not the item.
			combo.SetBinding(FormComboBox.SelectedIndexProperty, propiedad, BindingMode.TwoWay);
			return combo;
		}

		private StackLayout CrearFila()
		{
			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HeightRequest = Constantes.Size40
			};
		}

		private CheckBox CrearCasilla(string propiedad)
		{
			var casilla = new CheckBox
			{
				WidthRequest = Constantes.Size24,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			// Two-way, so ticking the box writes back to the bound property.
			casilla.SetBinding(CheckBox.IsCheckedProperty, propiedad, BindingMode.TwoWay);
			casilla.Color = (Color)BuscarRecurso("MenuFondo");
			return casilla;
		}
	}
}
