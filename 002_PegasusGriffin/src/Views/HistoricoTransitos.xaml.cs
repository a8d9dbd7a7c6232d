/*
 * Shows a paged history of transit records, drawing each record as a grid built in code rather
 * than through XAML data templates. InicializarFormulario loads the data through the view model
 * and only then binds the page and runs InitializeComponent. The search and paging handlers ask
 * the view model to refresh its Transitos list, then RenderTransits rebuilds every row from that
 * list. Each row has a tappable lock icon that carries the record's Id back to BloquearTransito,
 * which locks the record through the view model and reloads the list. Every data call is wrapped
 * in a loading popup that is pushed before the call and popped after it.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricoTransitos : ToolbarPage
    {
        /// <summary>
        /// Holds all loaded state for the page, including the current Transitos and the paging
        /// position. It is created with the page, so it exists before any handler or OnAppearing
        /// runs.
        /// </summary>
        TransitosViewModel ViewModel = new TransitosViewModel();
        /// <summary>
        /// The constructor is empty, so XAML elements such as ListLayout do not exist until
        /// InicializarFormulario has loaded data successfully and called InitializeComponent.
        /// </summary>
        public HistoricoTransitos()
        {
        }

        /// <summary>
        /// The loading popup pushed here is popped at the end in both the success branch and the
        /// failure branch.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage());
            var respuesta = await ViewModel.InicializarDatos();

            // On failure the page shows the server message and leaves without ever calling
            // InitializeComponent.
            if (!respuesta.Success)
            {
                await DisplayAlert(Language.ERROR, respuesta.Message, Language.Aceptar);
                // A rejected token ends the session before the page itself is popped.
                if (respuesta.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                    await CerrarSesion();
                await Navigation.PopAsync();
            }
            else
            {
                // The binding context is set before InitializeComponent, so bindings declared in
                // XAML resolve against the loaded view model when they are created.
                BindingContext = ViewModel;
                InitializeComponent();
                ViewModel.ConfigurarCabecera(Language.Historico_SubtituloEstancias, "\uF017", null);
                // This must come after InitializeComponent, because ListLayout only exists once
                // the XAML has been loaded.
                RenderTransits(ViewModel.Transitos);
            }
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Passes false to the view model search, while the lock handler passes true after a
        /// successful lock.
        /// </summary>
        protected async void BuscarTransitos(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage());
            await ViewModel.BuscarTransitos(false);
            RenderTransits(ViewModel.Transitos);
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// The page number is kept inside the view model; this handler only redraws whatever list
        /// that call leaves behind.
        /// </summary>
        protected async void PaginaSiguiente(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage());
            await ViewModel.PaginaSiguiente();
            RenderTransits(ViewModel.Transitos);
            await PopupNavigation.Instance.PopAsync();
        }

        protected async void PaginaAnterior(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage());

            await ViewModel.PaginaAnterior();
            RenderTransits(ViewModel.Transitos);
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Clears the layout first, so a new search or page replaces the old rows instead of adding
        /// to them. An empty list leaves the layout blank, and a null list throws in the foreach.
        /// </summary>
        private void RenderTransits(List<Transito> transitos)
        {
            ListLayout.Children.Clear();
            foreach (var t in transitos)
            {
                ListLayout.Children.Add(RenderTransit(t));
            }
        }

        /// <summary>
        /// Builds one row as a grid with five rows and two equal star-sized columns. Row 0 holds
        /// the plate and the parking, row 1 the entry date and the purchase date, row 2 the lock
        /// control or the returned notice beside the price, row 3 the rates, and row 4 a separator.
        /// </summary>
        private View RenderTransit(Transito transito)
        {

            //Grid
            Grid grid = new Grid();
            grid.RowSpacing = 0;
            grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // This one-unit row holds only the separator BoxView that is added at the end.
            grid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            //Formatos

            StackLayout st1 = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label l1 = new Label { Text = "\uF5DE", Style = (Style)Application.Current.Resources["FormIconStyle"], FontSize = Constantes.Size12, VerticalOptions = LayoutOptions.Center };
            Label l2 = new Label { Text = transito.Matricula, Style = (Style)Application.Current.Resources["FormTextStyle"], VerticalOptions = LayoutOptions.Center, Margin = Constantes.M_xy_5_2 };
            st1.Children.Add(l1);
            st1.Children.Add(l2);
            // Grid.Children.Add takes the column before the row, so this places the item at column
            // 0, row 0.
            grid.Children.Add(st1, 0, 0);

            //Formatos

            StackLayout st3 = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label l5 = new Label { Text = "\uF540", Style = (Style)Application.Current.Resources["FormIconStyle"], FontSize = Constantes.Size12, VerticalOptions = LayoutOptions.Center };
            Label l6 = new Label { Text = transito.Aparcamiento, Style = (Style)Application.Current.Resources["FormTextStyle"], VerticalOptions = LayoutOptions.Center, Margin = Constantes.M_xy_5_2 };
            st3.Children.Add(l5);
            st3.Children.Add(l6);
            grid.Children.Add(st3, 1, 0);

            //Formatos

            StackLayout st2 = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label l3 = new Label { Text = "\uF101", Style = (Style)Application.Current.Resources["FormIconStyle"], FontSize = Constantes.Size12, VerticalOptions = LayoutOptions.Center };
            Label l4 = new Label { Text = transito.FechaEntradaFormato, Style = (Style)Application.Current.Resources["FormTextStyle"], VerticalOptions = LayoutOptions.Center, Margin = Constantes.M_xy_5_2 };
            st2.Children.Add(l3);
            st2.Children.Add(l4);
            grid.Children.Add(st2, 0, 1);

            //Formatos

            StackLayout st4 = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label l7 = new Label { Text = "\uF100", Style = (Style)Application.Current.Resources["FormIconStyle"], FontSize = Constantes.Size12, VerticalOptions = LayoutOptions.Center };
            Label l8 = new Label { Text = transito.FechaCompra, Style = (Style)Application.Current.Resources["FormTextStyle"], VerticalOptions = LayoutOptions.Center, Margin = Constantes.M_xy_5_2 };
            st4.Children.Add(l7);
            st4.Children.Add(l8);
            grid.Children.Add(st4, 1, 1);

            //Formatos


            StackLayout stCoste = new StackLayout { Orientation = StackOrientation.Horizontal };
            // For a locked record this label shows TextoBloqueado, and the price label below is
            // hidden.
            Label PrecioLabel = new Label
            {
                Text = transito.Bloqueado ? transito.TextoBloqueado : Language.Historico_PrecioTotal,
                Style = (Style)Application.Current.Resources["FormLabelStyle"],
                FontSize = Constantes.Size10,
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };
            Label lCoste = new Label
            {
                Text = transito.PrecioFormato,
                Style = (Style)Application.Current.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_all_4_2_0_2,
                IsVisible = (!transito.Bloqueado)
            };
            stCoste.Children.Add(PrecioLabel);
            stCoste.Children.Add(lCoste);
            grid.Children.Add(stCoste, 1, 2);

            //Formatos

            StackLayout stBloqueo = new StackLayout { Orientation = StackOrientation.Horizontal };

            // Both the caption and the icon are shown and enabled only when IsActive is true, so
            // inactive records cannot be locked.
            Label BloquearLabel = new Label
            {
                Text = Language.Historico_Bloquear,
                Style = (Style)Application.Current.Resources["FormLabelStyle"],
                FontSize = Constantes.Size10,
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2,
                IsVisible = transito.IsActive,
                IsEnabled = transito.IsActive,
            };
            // IndexId carries the record Id, which BloquearTransito uses to find the matching
            // Transito when the icon is tapped.
            IndexLabel Bloquear = new IndexLabel
            {
                Text = transito.LockedIcon,
                Style = (Style)Application.Current.Resources["FormIconStyle"],
                FontSize = Constantes.Size16,
                HorizontalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2,
                IsVisible = transito.IsActive,
                IsEnabled = transito.IsActive,
                IndexId = transito.Id,
                TextColor = transito.LockedColor
            };
            // Each row gets its own recognizer, and all of them point at the same handler. The
            // sender passed to that handler is this IndexLabel.
            var tapGestureReconizerBloquear = new TapGestureRecognizer();
            tapGestureReconizerBloquear.Tapped += BloquearTransito;
            Bloquear.GestureRecognizers.Add(tapGestureReconizerBloquear);
            stBloqueo.Children.Add(BloquearLabel);
            stBloqueo.Children.Add(Bloquear);
            grid.Children.Add(stBloqueo, 0, 2);

            Label DevueltoLabel = new Label
            {
                Text = Language.Historico_Devuelto,
                Style = (Style)Application.Current.Resources["FormLabelStyle"],
                FontSize = Constantes.Size10,
                TextColor = (Color)Application.Current.Resources["MenuRojo"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2,
                IsVisible = transito.Cancelado
            };
            // Shares cell (0,2) with the lock stack and is visible only for records where
            // Cancelado is true.
            grid.Children.Add(DevueltoLabel, 0, 2);

            //Formatos

            if (transito.TarifasAplicadas == null || transito.TarifasAplicadas.Count == 0)
                transito.TarifasAplicadas = new List<string> { Language.Historico_SinTarifa };

            // The rate title and the rate list are visible only when FechaSalida is not null. A
            // null or empty TarifasAplicadas has just been replaced on the model itself with a
            // one-item list holding Historico_SinTarifa, so a record with no rates shows that
            // single text.
            Label tarifaLabel = new Label
            {
                Text = Language.Historico_Tarifa,
                Style = (Style)Application.Current.Resources["FormLabelStyle"],
                FontSize = Constantes.Size10,
                VerticalOptions = LayoutOptions.Start,
                Margin = Constantes.M_xy_5_2,
                IsVisible = (transito.FechaSalida != null)
            };
            grid.Children.Add(tarifaLabel, 0, 3);

            //Formatos
            StackLayout stTarifas = new StackLayout { IsVisible = (transito.FechaSalida != null), Spacing = 0 };

            // Adds one label per rate to a stack with zero spacing, so the rates read as a tight
            // vertical list in column 1.
            foreach (string str in transito.TarifasAplicadas)
            {
                Label lTarifa = new Label
                {
                    Text = str,
                    Style = (Style)Application.Current.Resources["FormTextStyle"],
                    FontSize = Constantes.Size10,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = Constantes.M_all_100min_2_5_2,
                    IsVisible = (transito.TarifasAplicadas.Count > 0)
                };
                stTarifas.Children.Add(lTarifa);
            }
            // The BoxView added next uses left 0, right 2, top 4, bottom 5, so it spans both
            // columns in the final one-unit row.
            grid.Children.Add(stTarifas, 1, 3);

            //Formatos

            grid.Children.Add(
                new BoxView { BackgroundColor = (Color)Application.Current.Resources["FormSeparador"] },
                0, 2, 4, 5
            );

            return grid;
        }

        /// <summary>
        /// Only a stay that is not yet locked asks for confirmation. Bloqueado is set to true before
        /// the server call and is reset if the call fails, so the lock can be asked again. After
        /// success the list is reloaded with BuscarTransitos(true) and redrawn.
        /// </summary>
        protected async void BloquearTransito(object sender, EventArgs e)
        {
            // Only taps coming from an IndexLabel are handled; the Id is then matched against the
            // list that is currently loaded.
            if (sender is IndexLabel il)
            {
                // If the list was reloaded and no longer contains this Id, the tap does nothing.
                var transito = ViewModel.Transitos.FirstOrDefault(x => x.Id == il.IndexId);
                if (transito != null)
                {
                    if (!transito.Bloqueado)
                    {
                        // The two-button alert returns true only when the Historico_Bloquear
                        // button is chosen.
                        if (await DisplayAlert(Language.Atencion, Language.Mensaje_BloquearConfirmacion,
                            Language.Historico_Bloquear, Language.Cancelar))
                        {
                            transito.Bloqueado = true;
                            await PopupNavigation.Instance.PushAsync(new LoadingPage());
                            var respuesta = await ViewModel.BloquearTransito(transito.Id);
                            if (respuesta.Success)
                            {
                                await DisplayAlert(Language.Informacion, Language.Mensaje_TransitoBloqueado, Language.Aceptar);
                                // Reloading after the lock lets the redrawn row take its
                                // LockedIcon, LockedColor and TextoBloqueado from fresh server
                                // data.
                                await ViewModel.BuscarTransitos(true);
                                RenderTransits(ViewModel.Transitos);

                                await PopupNavigation.Instance.PopAsync();
                            }
                            else
                            {
                                // The loading popup is removed before a possible logout, so it
                                // does not stay on screen after the session ends.
                                transito.Bloqueado = false;
                                await DisplayAlert(Language.ERROR, respuesta.Message, Language.Aceptar);
                                await PopupNavigation.Instance.PopAsync();
                                if (respuesta.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                                    await CerrarSesion();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs each time the page becomes visible, including on return from another page. It
        /// resets the title and repeats the header setup also done in InicializarFormulario.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Historico_TituloEstancias);
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.Historico_SubtituloEstancias, "\uF017", null);
            }
        }
    }
}
