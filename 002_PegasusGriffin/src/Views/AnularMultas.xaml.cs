/*
 * Code-behind of a page that lists fines and lets an eligible one be cancelled by paying its
 * amount. InicializarFormulario loads data through ViewModel behind a loading popup; only on
 * success does it bind the page, build the XAML and wire list selection to PagarMulta, otherwise
 * it reports the error and leaves. Selecting a fine asks for confirmation, charges it through
 * ViewModel and closes the page on success. Paging handlers delegate to ViewModel, and OnAppearing
 * restores the title and header on each showing.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using Rg.Plugins.Popup.Services;
using System;
using Pegasus.Griffin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pegasus.Griffin.Models.ResponseModels;
using Newtonsoft.Json.Linq;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnularMultas : ToolbarPage
    {
        /// <summary>
        /// Inicializar elementos con información, y registrar eventos
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(), true);
            var result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                // A rejected token also ends the session before the page is popped.
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                    await CerrarSesion();
                await Navigation.PopAsync();
            }
            else
            {
                this.BindingContext = ViewModel;
                // Runs only after a successful load, so MultasView exists and is wired only in
                // this branch.
                InitializeComponent();
                ViewModel.ConfigurarCabecera(Language.Multas_Subtitulo, "\uF15C");
                MultasView.ItemsSource = ViewModel.Multas;
                MultasView.ItemSelected += PagarMulta;
            }
            // The loading popup is removed whichever branch ran.
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void PagarMulta(object sender, EventArgs e)
        {
            var item = MultasView.SelectedItem;
            if (item is Multa multa)
            {
                // Clearing the selection at once lets the same row be tapped again, since
                // ItemSelected fires only when the selection changes.
                MultasView.SelectedItem = null;
                // Only fines with IdEstado 1 whose cancellation deadline is still ahead are
                // offered; a fine whose FechaMaximaAnulacion was yesterday is ignored without any
                // message.
                if (multa.IdEstado == 1 && multa.FechaMaximaAnulacion > DateTime.Now)
                {
                    if (await DisplayAlert(Language.Atencion, string.Format(Language.Mensaje_AnularMulta, multa.Importe), Language.Si, Language.No))
                    {
                        await PopupNavigation.Instance.PushAsync(new LoadingPage(), true);
                        var cobroResult = await ViewModel.CobrarMulta(multa);
                        // The popup is closed before any alert so the message is not hidden behind
                        // it.
                        await PopupNavigation.Instance.PopAsync(true);
                        if (cobroResult.Success)
                        {
                            await DisplayAlert(Language.Informacion, Language.Mensaje_AbonoComprado, Language.Aceptar);
                            // After a successful charge the page closes instead of refreshing its
                            // list.
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            await DisplayAlert(Language.ERROR, cobroResult.Message, Language.Aceptar);
                            if (cobroResult.Code == ResponseResults.TOKEN_INCORRECT)
                                await CerrarSesion();
                        }
                    }
                }
            }
            // Also clears the selection for items that are not a Multa.
            MultasView.SelectedItem = null;
        }

        /// <summary>
        /// Ver más multas
        /// </summary>
        protected async void PaginaSiguiente(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(), true);
            await ViewModel.PaginaSiguiente();
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Ver la página anterior de multas
        /// </summary>
        protected async void PaginaAnterior(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(), true);
            await ViewModel.PaginaAnterior();
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Multas_Titulo);
            // Skipped when ViewModel is null.
            if (ViewModel != null)
                ViewModel.ConfigurarCabecera(Language.Multas_Subtitulo, "\uF15C");
        }
    }
}
