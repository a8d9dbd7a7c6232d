using System;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.Models.ResponseModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExcluirAparcamientos : ToolbarPage
    {

        /// <summary>
        /// Created with the page, so OnAppearing's null check only guards use before the field
        /// initializer has run; InicializarDatos fills it later from InicializarFormulario.
        /// </summary>
        private ExcluirAparcamientosViewModel ViewModel = new ExcluirAparcamientosViewModel();

        /// <summary>
        /// Left empty: the XAML is only loaded by InitializeComponent inside InicializarFormulario,
        /// after the data has loaded.
        /// </summary>
        public ExcluirAparcamientos()
        {

        }

        /// <summary>
        /// Métodos para inicializar la página, estos métodos llaman a los controladores de la
        /// base de datos para obtener los datos necesarios, dependiendo del formato, 
        /// rellena los datos en unas variables o no, y por último inicializa la página
        /// , esto se hace de forma distinta en algunas clases.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            // Every push of the loading popup must be matched by the PopAsync at the end, on both
            // the success and the error path, or the popup stays over the page.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            var message = await ViewModel.InicializarDatos();

            if (!message.Success)
            {
                await DisplayAlert(Language.ERROR, message.Message, Language.Aceptar);

                if (message.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                // On failure the page is popped and InitializeComponent never runs, so the named
                // controls stay null.
                await Navigation.PopAsync();
            }
            else
            {
                // The binding context is set before InitializeComponent so the XAML bindings to
                // Recursos, NoData, PaginaActual and Paginas resolve on first load.
                BindingContext = ViewModel;
                InitializeComponent();

                // This repeats what OnAppearing does, because on first appearance it may run
                // before the view model has its data.
                ViewModel.ConfigurarCabecera(Language.Desactivar_Subtitulo, "\uF540", null);

                ParkPicker.ItemsSource = ViewModel.Aparcamientos;
                // Handlers are attached after ItemsSource is set, so filling the pickers does not
                // trigger a selection.
                ParkPicker.SelectedIndexChanged += OnParkPickerSelectedIndexChanged;

                PlatePicker.ItemsSource = ViewModel.Matriculas;
                PlatePicker.SelectedIndexChanged += OnPlatePickerSelectedIndexChanged;

                ParksView.ItemsSource = ViewModel.AparcamientosExcluidos;
                ParksView.ItemSelected += ListSelectedItem;
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Selecciona el Aparcamiento en el combo-box.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="e">The e.</param>
        protected void OnParkPickerSelectedIndexChanged(object s, EventArgs e)
        {
            var picker = s as Picker;

            if (picker != null)
            {
                var selected = picker.SelectedItem as AparcamientoSimplificado;

                // A null item, as when the picker has no selection, keeps the previous
                // AparcamientoSeleccionado.
                if (selected != null)
                {
                    ViewModel.AparcamientoSeleccionado = selected;
                }
            }
        }

        /// <summary>
        /// Selecciona la matrícula en el combo-box.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="e">The e.</param>
        protected void OnPlatePickerSelectedIndexChanged(object s, EventArgs e)
        {
            var picker = s as Picker;

            if (picker != null)
            {
                var selected = picker.SelectedItem as Matricula;

                // A null item keeps the previous MatriculaSeleccionada.
                if (selected != null)
                {
                    ViewModel.MatriculaSeleccionada = selected;
                }
            }
        }

        /// <summary>
        /// Selecciona una excepción en la lista y la elimina si el usuario lo desea
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="e">The e.</param>
        protected async void ListSelectedItem(object s, EventArgs e)
        {
            // Confirmation is asked before the selected item is read; if the answer is no, the
            // selection is kept.
            var confirmed = await DisplayAlert(Language.Atencion, Language.Mensaje_EliminarExcepcion, Language.Si, Language.No);

            if (confirmed)
            {
                object objSelected = ParksView.SelectedItem;

                // Any other object, or no selection, means nothing is deleted and no loading popup
                // is shown.
                if (objSelected is AparcamientoExcluido ae)
                {
                    await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

                    var result = await ViewModel.EliminarExcepcion(ae.Id);

                    if (result.Success)
                    {
                        await DisplayAlert(Language.Informacion, Language.Mensaje_ExcepcionEliminada, Language.Aceptar);
                    }
                    else
                    {
                        await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);

                        if (result.Code == ResponseResults.TOKEN_INCORRECT)
                        {
                            // The loading popup pushed above is still open here and is popped only
                            // after CerrarSesion returns.
                            await CerrarSesion();
                        }
                    }

                    await PopupNavigation.Instance.PopAsync();
                }
            }
        }

        /// <summary>
        /// Dirige a la página siguiente.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected async void PaginaSiguiente(object sender, EventArgs e)
        {
            // Paging gives the user no error message; any outcome is left to
            // ViewModel.PaginaSiguiente.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            await ViewModel.PaginaSiguiente();

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Dirige a la página anterior.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        protected async void PaginaAnterior(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            await ViewModel.PaginaAnterior();

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Crea una nueva excepción con el aparcamiento y la matrícula
        /// seleccionados.
        /// </summary>
        /// <param name="sender">The sender.</param> 
        /// <param name="e">The e.</param>
        protected async void AddBtnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            // Checking that both a car park and a plate are chosen is left to AgregarExcepcion;
            // this handler only reports its result.
            var message = await ViewModel.AgregarExcepcion();

            if (message.Success)
            {
                await DisplayAlert(Language.Informacion, Language.Mensaje_ExcepcionCreada, Language.Aceptar);
            }
            else
            {
                await DisplayAlert(Language.ERROR, message.Message, Language.Aceptar);

                if (message.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Refrescar la página e inicializar los datos.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Language.Desactivar_Titulo);

            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.Desactivar_Subtitulo, "\uF540", null);
            }
        }
    }
}
