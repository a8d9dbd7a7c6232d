/*
 * Shows a page for extending a parking-meter transit and drives its view model through load,
 * date/time selection and payment. The constructor creates the view model and then raises a flag,
 * and InicializarFormulario waits for that flag before loading data. On a load failure it shows
 * the error, closes the session on a bad token and pops the page; on success it binds, builds the
 * UI and hooks the picker handlers. The picker handlers recalculate the amount, PagarParquimetro
 * submits the extension, and OnAppearing refreshes the title and header.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AmpliarParquimetro : ToolbarPage
	{
        /// <summary>
        /// Stays null until the constructor body runs, which is why OnAppearing checks it before
        /// use.
        /// </summary>
        AmpliarParquimetroViewModel ViewModel;

        //Solucionar problema multiple header
        bool semaforoVerde = false;
        public AmpliarParquimetro ( TransitoParquimetro t )
		{
            ViewModel = new AmpliarParquimetroViewModel( t );
            // Set after ViewModel is assigned, so once the polling loop sees it as true, ViewModel
            // is never null.
            semaforoVerde = true;
		}

        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
            // Called from the base constructor: polls every 40 ms until this page's constructor
            // has set the view model and semaforoVerde.
            while( !semaforoVerde ) //Solucionar problema multiple header
            {
                await Task.Delay( 40 );
            }
            // On failure the page shows the message, closes the session if the token is rejected,
            // and then pops in every failure case.
            var Inicializa = await ViewModel.InicializarDatos();
            if( !Inicializa.Success )
            {
                await DisplayAlert( Language.ERROR, Inicializa.Message, Language.Aceptar );
                if( Inicializa.Code == ResponseResults.TOKEN_INCORRECT )
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();

            }
            else
            {
                BindingContext = ViewModel;
                InitializeComponent();
                // Handlers are attached only after InitializeComponent has created the pickers, so
                // a failed load never wires them.
                EndTimePicker.PropertyChanged += OnTimeSelected;
                EndDatePicker.PropertyChanged += OnDateSelected;                
                ViewModel.ConfigurarCabecera( Language.Parquimetros_AmpliarSubtitulo, "\uF540" );
            }
            // Removes the loading popup on both the success and the failure path.
            await PopupNavigation.Instance.PopAsync( true );
        }

        protected void OnDateSelected( object s, EventArgs e )
        {
            var args = e as PropertyChangedEventArgs;
            if( args != null )
            {
                // Android reports a new value through the Date property change, while iOS reacts
                // to IsFocused changes, which fire on both focus and unfocus.
                if(
                    ( Device.RuntimePlatform == "Android" && args.PropertyName == DatePicker.DateProperty.PropertyName )
                    ||
                    ( Device.RuntimePlatform == "iOS" && args.PropertyName == DatePicker.IsFocusedProperty.PropertyName )
                )
                {
                    // Drops the time part, so any selected day is passed as midnight of that day.
                    DateTime dt = new DateTime( ViewModel.FechaSeleccionada.Year, ViewModel.FechaSeleccionada.Month, ViewModel.FechaSeleccionada.Day, 0, 0, 0 );
                    ViewModel.DiaCambiado( dt );
                }
            }
        }

        protected void OnTimeSelected( object s, EventArgs e )
        {
            var args = e as PropertyChangedEventArgs;
            if( args != null )
            {
                if(
                    ( Device.RuntimePlatform == "Android" && args.PropertyName == TimePicker.TimeProperty.PropertyName )
                    ||
                    ( Device.RuntimePlatform == "iOS" && args.PropertyName == TimePicker.IsFocusedProperty.PropertyName )
                )
                {
                    DateTime fechaMinima = ViewModel.FechaMinima, fechaMaxima = ViewModel.FechaMaxima;
                    
                    // Combines the selected day with the picker's hours and minutes, with seconds
                    // set to zero. For example, a picker value of 18:30 gives the selected day at
                    // 18:30:00.
                    DateTime fechaComprobar = new DateTime( ViewModel.FechaSeleccionada.Year, ViewModel.FechaSeleccionada.Month, ViewModel.FechaSeleccionada.Day, EndTimePicker.Time.Hours, EndTimePicker.Time.Minutes, 0 );
                    // Both bounds are inclusive, so a time exactly equal to FechaMinima or
                    // FechaMaxima is accepted.
                    if( fechaComprobar >= fechaMinima && fechaComprobar <= fechaMaxima )
                    {
                        //Calcular importe
                        ViewModel.CalcularImporte( fechaComprobar, false );
                    }
                    else
                    {
                        // This alert is not awaited, so the handler returns while the message is
                        // still showing.
                        DisplayAlert( Language.ERROR, string.Format( Language.ERROR_TiempoParquimetroIncorrecto,
                            ModGlobal.IdiomaActual.FormatearFecha( fechaMinima, DateTimeFormatOptions.FullWithoutSeconds ),
                            ModGlobal.IdiomaActual.FormatearFecha( fechaMaxima, DateTimeFormatOptions.FullWithoutSeconds)
                            ), Language.Aceptar );
                    }
                }
            }
        }
        
        protected async void PagarParquimetro( object sender, EventArgs e )
        {
            // Blocks repeated taps while the request runs; the button is re-enabled at the end of
            // every non-throwing path.
            ComprarBtn.IsEnabled = false;
            await PopupNavigation.Instance.PushAsync( new LoadingPage( "" ) );
            var Inicializa = await ViewModel.AmpliarParquimetro();
            await PopupNavigation.Instance.PopAsync( true );
            if( Inicializa.Success )
            {
                await DisplayAlert( Language.Informacion, Language.Mensaje_ParquimetroComprado, Language.Aceptar );
                // Notifies any subscriber to the "Transits" message before the page closes.
                MessagingCenter.Send<object>( this, "Transits" );
                await Navigation.PopAsync();
            }
            //Mensaje tiempo máximo en azul
            else if( Inicializa.Code == ResponseResults.PARKING_METER_BLUE_MAX_ELAPSED &&
                     Inicializa.Message != null && Inicializa.Message.Contains( "{0}" ) )
            {
                // Reached only for the blue-zone maximum code when the server message contains a
                // {0} placeholder, which is filled with the formatted EntreEstanciasTiempoAzul
                // value; any other failure falls through to the generic alert.
                await DisplayAlert( Language.ERROR, 
                    string.Format( Inicializa.Message, ViewModel.FormatTime( ViewModel.ContratoActual.ValidezContratos.EntreEstanciasTiempoAzul ) ),
                    Language.Aceptar );
            }
            else
            {
                await DisplayAlert( Language.ERROR, Inicializa.Message, Language.Aceptar );
                if( Inicializa.Code == ResponseResults.TOKEN_INCORRECT )
                {
                    await CerrarSesion();
                }
            }
            ComprarBtn.IsEnabled = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle( Language.Parquimetros_AmpliarTitulo );
            // Guards against the view model not having been set yet.
            if( ViewModel != null )
            {
                ViewModel.ConfigurarCabecera( Language.Parquimetros_AmpliarSubtitulo,"\uF540" );
            }
        }
    }
}
