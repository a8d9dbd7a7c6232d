/*
 * Lets the user buy parking-meter time by picking a meter, a zone, a plate and, for some zones, an
 * end date and time. InicializarFormulario loads the data through the view model behind a loading
 * popup, then builds the XAML, fills the three pickers and wires their events. Picker changes push
 * the choices into the view model, and date or time changes recompute the amount within the view
 * model's bounds. A repeating timer refreshes the selected date while the page is visible, and the
 * shared pararTimer flag stops it when the page disappears and lets OnAppearing restart it.
 * PagarParquimetro sends the purchase and turns each error code into a message.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Linq;
using Pegasus.Griffin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Pages;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;

namespace Pegasus.Griffin.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ComprarParquimetro : ToolbarPage
  {

    private ComprarParquimetroViewModel ViewModel = new ComprarParquimetroViewModel();

    /// <summary>
    /// Read by the timer callback: when true, the next tick returns false and the timer ends.
    /// </summary>
    bool pararTimer = false;

    protected async override void InicializarFormulario()
    {
      // The popup pushed here is popped at the end on both the failure and the success branch.
      await PopupNavigation.Instance.PushAsync(new LoadingPage(), true);
      ViewModelMessage result = await ViewModel.InicializarDatos();
      if (!result.Success)
      {
        await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
        if (result.Code == ResponseResults.TOKEN_INCORRECT)
        {
          await CerrarSesion();
        }
        // On failure the page leaves before InitializeComponent runs, so the named controls are
        // never created.
        await Navigation.PopAsync();
      }
      else
      {
        // The binding context is set before the XAML is built, so bindings resolve against the
        // loaded data.
        BindingContext = ViewModel;
        InitializeComponent();

        ParquimetrosPicker.ItemsSource = ViewModel.Parquimetros;
        ParquimetrosPicker.SelectedIndexChanged += ParquimetroSeleccionado;

        ZonaPicker.ItemsSource = ViewModel.ZonasFisicas;
        ZonaPicker.SelectedIndexChanged += ZonaSeleccionado;

        MatriculaPicker.ItemsSource = ViewModel.Matriculas;
        MatriculaPicker.SelectedIndexChanged += MatriculaSeleccionada;

        // The zone picker stays disabled until ParquimetroSeleccionado enables it.
        ZonaPicker.IsEnabled = false;

        EndTimePicker.PropertyChanged += OnTimeSelected;
        EndDatePicker.PropertyChanged += OnDateSelected;

        ViewModel.ConfigurarCabecera(Language.Parquimetros_Subtitulo, "\uF540");
        ZonaPicker.IsEnabled = false;
        ActualizarHoraMinima();
      }
      await PopupNavigation.Instance.PopAsync(true);
    }

    /// <summary>
    /// Only the plate's Id goes into the request; a null selection leaves the previous Id in place.
    /// </summary>
    protected void MatriculaSeleccionada(object s, EventArgs e)
    {
      var matricula = MatriculaPicker.SelectedItem as Matricula;
      if(matricula != null)
      {
        ViewModel.Request.MatriculaId = matricula.Id;
      }
    }

    /// <summary>
    /// Any meter change enables the zone picker, even one whose item fails the cast, and the zones
    /// are then loaded for the chosen meter's Id.
    /// </summary>
    protected async void ParquimetroSeleccionado(object s, EventArgs e)
    {
      if (!ZonaPicker.IsEnabled)
      {
          ZonaPicker.IsEnabled = true;
      }
      var parquimetro = ParquimetrosPicker.SelectedItem as AparcamientoSimplificado;
      if (parquimetro != null)
      {
        await ViewModel.ObtenerZonasFisicas(parquimetro.Id);
      }
    }

    protected void ZonaSeleccionado(object s, EventArgs e)
    {
      var zona = ZonaPicker.SelectedItem as TipoContrato;
      if (zona != null)
      {
        ViewModel.ZonaSeleccionada(zona);
      }
    }

    protected void ActualizarHoraMinima()
    {
      // Device.StartTimer repeats while the callback returns true, so after pararTimer is set the
      // timer can run for up to five more seconds before it stops.
      Device.StartTimer(TimeSpan.FromSeconds(5), () =>
      {
        if (!pararTimer)
        {
          ViewModel.ActualizarFechaSeleccionada();
          return true;
        }
        else
        {
          return false;
        }
      });
    }

    protected void OnDateSelected(object s, EventArgs e)
    {
      var args = e as PropertyChangedEventArgs;

      if (args != null)
      {
        // Android reacts to the Date property itself, while iOS reacts to IsFocused, which changes
        // as the picker opens or closes.
        if ((Device.RuntimePlatform == Device.Android && args.PropertyName == DatePicker.DateProperty.PropertyName) || (Device.RuntimePlatform == Device.iOS && args.PropertyName == VisualElement.IsFocusedProperty.PropertyName))
        {
          var zona = ZonaPicker.SelectedItem as TipoContrato;
          if (zona != null && zona.TipoContratoId == 3)
          {
            // Only the day is kept; the time is reset to 00:00:00 before DiaCambiado gets it.
            DateTime date = new DateTime(ViewModel.FechaSeleccionada.Year, ViewModel.FechaSeleccionada.Month, ViewModel.FechaSeleccionada.Day, 0, 0, 0);
            ViewModel.DiaCambiado(date);
          }
        }
      }
    }

    protected void OnTimeSelected(object s, EventArgs e)
    {
      
      var args = e as PropertyChangedEventArgs;

      if (args != null)
      {
        if ((Device.RuntimePlatform == Device.Android && args.PropertyName == TimePicker.TimeProperty.PropertyName) || (Device.RuntimePlatform == Device.iOS && args.PropertyName == VisualElement.IsFocusedProperty.PropertyName))
        {
          var zona = ZonaPicker.SelectedItem as TipoContrato;
          if (zona != null && zona.TipoContratoId == 3)
          {
            DateTime minDate = ViewModel.FechaMinima;
            DateTime maxDate = ViewModel.FechaMaxima;
            // Takes the day from FechaSeleccionada and the hour and minute from the time picker,
            // so a picker time of 14:30 yields that day at 14:30:00.
            DateTime seldate = new DateTime(ViewModel.FechaSeleccionada.Year, ViewModel.FechaSeleccionada.Month, ViewModel.FechaSeleccionada.Day, EndTimePicker.Time.Hours, EndTimePicker.Time.Minutes, 0);
            // Both bounds are inclusive; a value outside them shows both bounds and calculates
            // nothing.
            if (seldate >= minDate && seldate <= maxDate)
            {
              ViewModel.CalcularImporte(seldate, zona, false);
            }
            else
            {
              DisplayAlert(Language.ERROR, string.Format(Language.ERROR_TiempoParquimetroIncorrecto, ModGlobal.IdiomaActual.FormatearFecha(minDate, DateTimeFormatOptions.FullWithoutSeconds), ModGlobal.IdiomaActual.FormatearFecha(maxDate, DateTimeFormatOptions.FullWithoutSeconds)), Language.Aceptar);
            }
          }
        }
      }
    }

    protected async void PagarParquimetro(object sender, EventArgs e)
    {
      // Disabled while the purchase runs and re-enabled after every branch.
      ComprarBtn.IsEnabled = false;
      await PopupNavigation.Instance.PushAsync(new LoadingPage(), true);
      ViewModelMessage result = await ViewModel.ComprarParquimetro();
      // The loading popup is closed before any result alert is shown.
      await PopupNavigation.Instance.PopAsync(true);
      if (result.Success)
      {
        await DisplayAlert(Language.Informacion, Language.Mensaje_ParquimetroComprado, Language.Aceptar);
        await Navigation.PopAsync();
      }
      else if (result.Code == ResponseResults.PARKING_METER_BLUE_MAX_ELAPSED && result.Message.Contains("{0}"))
      {
        // Fills the message's {0} with the formatted EntreEstanciasTiempoAzul of the current
        // contract.
        await DisplayAlert(Language.ERROR, string.Format(result.Message, ViewModel.FormatTime(ViewModel.ContratoActual.ValidezContratos.EntreEstanciasTiempoAzul)), Language.Aceptar);
      }
      else if (result.Code == ResponseResults.PARKING_METER_BLUE_TIME_STAY && result.Message.Contains("{0}") && result.Message.Contains("{1}"))
      {
        // The allowed window is measured from now: with a minimum of 15 and a maximum of 120
        // minutes at 10:00, it runs from 10:15 to 12:00.
        string mintime = ModGlobal.IdiomaActual.FormatearFecha(DateTime.Now.AddMinutes(ViewModel.ContratoActual.ValidezContratos.MinimoTiempoAzul), DateTimeFormatOptions.FullWithoutSeconds);
        string maxtime = ModGlobal.IdiomaActual.FormatearFecha(DateTime.Now.AddMinutes(ViewModel.ContratoActual.ValidezContratos.MaximoTiempoAzul), DateTimeFormatOptions.FullWithoutSeconds);
        await DisplayAlert(Language.ERROR, string.Format(Language.ERROR_TiempoParquimetroIncorrecto, mintime, maxtime), Language.Aceptar);
      }
      else
      {
        // Other failures show the server message, and a token error also logs the user out.
        await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
        if (result.Code == ResponseResults.TOKEN_INCORRECT)
        {
          await CerrarSesion();
        }
      }
      ComprarBtn.IsEnabled = true;
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      SetTitle(Language.Parquimetros_Titulo);
      if (ViewModel != null)
      {
        // The header is set again each time the page reappears.
        ViewModel.ConfigurarCabecera(Language.Parquimetros_Subtitulo, "\uF540");
      }
      // Restarts the refresh that OnDisappearing stopped.
      if (pararTimer)
      {
        pararTimer = false;
        ActualizarHoraMinima();
      }
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      // Stops the refresh timer while the page is hidden.
      pararTimer = true;
    }
  }
}
