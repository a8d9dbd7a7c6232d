/*
 * Shows the user's current charges as cards built in code, each with a button that stops that
 * charge. InicializarFormulario shows a loading popup and asks CargaActualViewModel to load the
 * data. If loading fails it reports the error, signs out on a token error and leaves the page. If
 * loading succeeds it creates StopCommand, binds the view model, builds the XAML and adds one card
 * per charge, with separator lines between them. Pressing a card's button passes the charge id
 * through StopCommand to OnStopClicked, which confirms, asks the view model to stop that charge
 * and then navigates away.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CargaActual : ToolbarPage
    {
        #region "Propiedades"

        /// <summary>
        /// A plain auto-property with no change notification. Each stop button copies the current
        /// instance when RenderCharge builds it, so the command must be assigned before any card is
        /// rendered.
        /// </summary>
        public ICommand StopCommand { get; set;}

        /// <summary>
        /// Created with the page and later used as its BindingContext, so XAML bindings and the
        /// code-built cards read from the same instance.
        /// </summary>
        CargaActualViewModel ViewModel = new CargaActualViewModel();

        /// <summary>
        /// Maps each charge id to the large duration label of its card; filled by RenderCharge.
        /// Dictionary.Add throws if the same id is rendered twice, for example when two charges
        /// share an IdCarga.
        /// </summary>
        private readonly Dictionary<int, Label> timeLabels = new Dictionary<int, Label>();

        /// <summary>
        /// Maps each charge id to the large consumption label of its card, filled alongside
        /// timeLabels and with the same duplicate-id rule.
        /// </summary>
        private readonly Dictionary<int, Label> chargeLabels = new Dictionary<int, Label>();

		#endregion

        #region "Constructores"

        /// <summary>
        /// Leaves InitializeComponent to InicializarFormulario, which calls it only when loading
        /// succeeds, so ChargesView and the other XAML elements exist only after a successful load.
        /// </summary>
        public CargaActual()
		{
        }

        #endregion


        #region "Métodos privados"

        protected async override void InicializarFormulario()
        {
            // This loading popup is removed by the PopAsync at the end of the method on both
            // branches.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            ViewModelMessage msg = await ViewModel.InicializarDatos();

            if (!msg.Success)
            {
                await DisplayAlert(Recursos.Language.ERROR, msg.Message, Recursos.Language.Aceptar);

                // On a token error the session is closed before the page itself is popped.
                if (msg.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                // The page is left on every failure, whatever the error code.
                await Navigation.PopAsync();
            }
            else
            {
                // The command receives the parameter as an object; only an int is acted on, so a
                // missing or differently typed parameter does nothing.
                StopCommand = new Command(data =>
                {
                    if (data is int value)
                        OnStopClicked(value);
                });

                // Set before InitializeComponent so that bindings declared in XAML resolve against
                // the view model as the elements are created.
                BindingContext = ViewModel;

                // Creates ChargesView, which the loops below need.
                InitializeComponent();

                ViewModel.ConfigurarCabecera(Recursos.Language.Cargas_Subtitulo, "\uF0E7", null);

                // All cards are built first, which also fills timeLabels and chargeLabels, and are
                // added to the layout afterwards.
                List<View> charges = new List<View>();

                foreach (var carga in ViewModel.Cargas)
                {
                    charges.Add(RenderCharge(carga));
                }

                // The flag means "a card has already been added", so a separator goes before every
                // card except the first. For three charges the children are card, line, card,
                // line, card, five in all; with no charges nothing is added.
                bool primero = false;

                foreach (var charge in charges)
                {
                    if (primero)
                    {
                        ChargesView.Children.Add
                        (
                            new BoxView()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 1,
                                Color = (Color)Application.Current.Resources["FormSeparador"]
                            }
                        );
                    }

                    ChargesView.Children.Add(charge);
                    primero = true;
                }
            }

            // Removes the loading popup on both the failure and the success path.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Builds one card as a grid of nine rows and five equal-width columns. Row 0 holds the
        /// title, row 1 a separator and row 2 the parking. Rows 3 to 7 hold start, speed, device,
        /// capacity and cost in columns 0 to 2, and the large duration and consumption values sit
        /// in columns 3 and 4. Row 8 holds the stop button. As a side effect it registers the two
        /// value labels in the dictionaries under the charge id.
        /// </summary>
        private View RenderCharge(Models.Carga carga)
        {
            Grid container = new Grid()
            {
                RowSpacing = 0,
            };
            // Row heights in order: title, one-unit separator, five detail rows, cost row and
            // button row.
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size30 });
            container.RowDefinitions.Add(new RowDefinition() { Height = 1 });
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size20 });
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size20 });
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size20 });
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size20 });
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size20 });
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size30 });
            container.RowDefinitions.Add(new RowDefinition() { Height = Constantes.Size50 });

            // Star widths split the width into five equal columns, so a span of three columns
            // takes three fifths.
            container.ColumnDefinitions.Add(new ColumnDefinition(){ Width = GridLength.Star});
            container.ColumnDefinitions.Add(new ColumnDefinition(){ Width = GridLength.Star}) ;
            container.ColumnDefinitions.Add(new ColumnDefinition(){ Width = GridLength.Star }) ;
            container.ColumnDefinitions.Add(new ColumnDefinition(){ Width = GridLength.Star }) ;
            container.ColumnDefinitions.Add(new ColumnDefinition(){ Width = GridLength.Star }) ;


            Label title = new Label() {
                Text = Language.Cargas_Proceso + " - " + carga.Matricula,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"],
                FontSize = Constantes.Size14,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["FormTexto1"],
                VerticalOptions = LayoutOptions.Center
            };

            // Grid.Children.Add takes left, right, top and bottom with the right and bottom bounds
            // exclusive, so 0, 5, 0, 1 spans all five columns of row 0.
            container.Children.Add(title, 0, 5, 0, 1);

            container.Children.Add ( 
                new BoxView()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1,
                    Color = (Color)Application.Current.Resources["FormSeparador"]
                }
                ,0,5,1,2
            );

            // Each detail line is a FormattedString with a bold caption span followed by a value
            // span in a second text color.
            FormattedString parking = new FormattedString();
            parking.Spans.Add(new Span() { Text = Language.Cargas_Aparcamiento + ": ", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["FormTexto1"] });
            parking.Spans.Add(new Span() { Text = carga.Aparcamiento, FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, TextColor = (Color)Application.Current.Resources["FormTexto2"] });

            Label aparcamiento = new Label() {
                FormattedText = parking,
                VerticalOptions = LayoutOptions.Center
            };

            container.Children.Add(aparcamiento, 0, 5, 2, 3);

            FormattedString inicio = new FormattedString();
            inicio.Spans.Add(new Span() { Text = Language.Cargas_Inicio + ": ", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["FormTexto1"] });
            // A null FechaInicio shows the not-started text. Otherwise the value shows two-digit
            // day and month, a four-digit year and 24-hour time.
            inicio.Spans.Add(new Span() { Text = (carga.FechaInicio == null ? Language.NuevaCarga_NoIniciada : ((DateTime)carga.FechaInicio).ToString("dd/MM/yyyy HH:mm")), FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, TextColor = (Color)Application.Current.Resources["FormTexto2"] });


            Label fechaInicio = new Label()
            {
                FormattedText = inicio,
                VerticalOptions = LayoutOptions.Center
            };

            // Detail lines span columns 0 to 2 only, leaving columns 3 and 4 free for the large
            // values.
            container.Children.Add(fechaInicio, 0, 3, 3, 4);

            FormattedString speed = new FormattedString();
            speed.Spans.Add(new Span() { Text = Language.Cargas_Velocidad + ": ", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["FormTexto1"] });
            speed.Spans.Add(new Span() { Text = $"{carga.VelocidadFormato} kW", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, TextColor = (Color)Application.Current.Resources["FormTexto2"] });


            Label velocidad = new Label()
            {
                FormattedText = speed,
                VerticalOptions = LayoutOptions.Center
            };

            container.Children.Add(velocidad, 0, 3, 4, 5);

            FormattedString device = new FormattedString();
            device.Spans.Add(new Span() { Text = Language.Cargas_Dispositivo + ": ", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["FormTexto1"] });
            device.Spans.Add(new Span() { Text = carga.NombreDispositivo, FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, TextColor = (Color)Application.Current.Resources["FormTexto2"] });


            Label dispositivo = new Label()
            {
                FormattedText = device,
                VerticalOptions = LayoutOptions.Center
            };

            container.Children.Add(dispositivo, 0, 3, 5, 6);

            FormattedString capacity = new FormattedString();
            capacity.Spans.Add(new Span() { Text = Language.Cargas_Capacidad + ": ", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["FormTexto1"] });
            capacity.Spans.Add(new Span() { Text = $"{carga.CapacidadDispositivoFormato:0.00} kW", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size10, TextColor = (Color)Application.Current.Resources["FormTexto2"] });


            Label capacidad = new Label()
            {
                FormattedText = capacity,
                VerticalOptions = LayoutOptions.Center
            };

            container.Children.Add(capacidad, 0, 3, 6, 7);

            FormattedString cost = new FormattedString();
            cost.Spans.Add(new Span() { Text = Language.Cargas_Coste + ": ", FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size16, FontAttributes = FontAttributes.Bold, TextColor = (Color)Application.Current.Resources["FormTexto1"] });
            // The amount is formatted by the current country object rather than by a fixed format
            // string.
            cost.Spans.Add(new Span() { Text = ModGlobal.PaisActual.FormatearImporte(carga.Coste), FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"], FontSize = Constantes.Size16, TextColor = (Color)Application.Current.Resources["FormTexto2"] });


            Label coste = new Label()
            {
                FormattedText = cost,
                VerticalOptions = LayoutOptions.Center

            };

            container.Children.Add(coste, 0, 3, 7, 8);

            Label timeLabel = new Label()
            {
                Text = Language.Cargas_Duracion,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"],
                FontSize = Constantes.Size10,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["FormTexto1"]
            };

            Label timeValue = new Label()
            {
                Text = (carga.Duracion == Language.NuevaCarga_NoIniciada ? "---" : carga.Duracion),
                FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"],
                FontSize = Constantes.Size40,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.End,
                TextColor = (Color)Application.Current.Resources["FormTexto1"]
            };

            container.Children.Add(timeLabel, 3, 5, 3, 4);
            // The value spans rows 3 to 5 with End alignment, so it overlaps the caption's row and
            // sits at the bottom of that block, under the caption.
            container.Children.Add(timeValue, 3, 5, 3, 6);
            timeLabels.Add(carga.IdCarga, timeValue);

            Label consumptionLabel = new Label()
            {
                Text = Language.Cargas_Consumo,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"],
                FontSize = Constantes.Size10,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["FormTexto1"]
            };

            Label consumptionValue = new Label()
            {
                Text = $"{carga.Consumo:0.00}",
                FontFamily = (OnPlatform<string>)Application.Current.Resources["TextFont"],
                FontSize = Constantes.Size30,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.End,
                TextColor = (Color)Application.Current.Resources["FormTexto1"]
            };

            container.Children.Add(consumptionLabel, 3, 5, 6, 7);
            // Spans rows 6 and 7, under its caption in row 6.
            container.Children.Add(consumptionValue, 3, 5, 6, 8);
            chargeLabels.Add(carga.IdCarga, consumptionValue);

            RoundButton buttonStop = new RoundButton()
            {
                Text = Language.Cargas_Detener + " " + carga.Matricula,
                Style = (Style)Application.Current.Resources["BotonStyle"],
                Margin = Constantes.M_xy_50_5,
                Command = StopCommand,
                CommandParameter = carga.IdCarga
            };

            container.Children.Add(buttonStop, 0, 5, 8, 9);

            return container;
        }

        /// <summary>
        /// async void because it is started from the command delegate, which cannot await it.
        /// Declining the confirmation does nothing.
        /// </summary>
        private async void OnStopClicked(int idCarga)
        {
            bool answer = await DisplayAlert(Language.Informacion, Language.Mensaje_PararCargaConfirmacion, Language.Si, Language.No);

            if (answer)
            {

                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

                ViewModelMessage msg = await ViewModel.PararCarga(idCarga);

                if (!msg.Success)
                {
                    // After the error alert, control falls through to the PopAsync below, which
                    // removes the loading popup while the page stays open.
                    await DisplayAlert(Language.ERROR, msg.Message, Language.Aceptar);
                }
                else
                {
                    await DisplayAlert(Language.Informacion, Language.Mensaje_CargaParada, Language.Aceptar);

                    // The popup is removed here because this branch returns before the shared
                    // PopAsync at the end.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);

                    // When the view model reports plates still in the parking, a NuevaCarga page
                    // is inserted beneath this one, so popping lands on it. Otherwise the pop
                    // returns to the previous page.
                    if ((await ViewModel.TieneMatriculasEnParking()).Success )
                    {
                        Navigation.InsertPageBefore(new NuevaCarga(), this);
                    }

                    await Navigation.PopAsync();
                    // Returning skips the final PopAsync, which would otherwise try to remove the
                    // loading popup a second time.
                    return;
                }

                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }              
        }

        #endregion

        #region "Métodos heredados"

        /// <summary>
        /// Runs each time the page appears: it sets the title and reapplies the header that
        /// InicializarFormulario also configures.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Language.Cargas_Titulo);

            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.Cargas_Subtitulo, "\uF0E7", null);
            }
        }

        #endregion
    }
}
