/*
 * Shows the customer's registered plates as a stack of hand-built grid rows, each with edit and
 * delete icons, backed by one MatriculasViewModel that every handler shares. InicializarFormulario
 * loads data behind a loading popup, builds the XAML only on success and fills ListLayout through
 * RenderMatricula. Edit and create push another page after subscribing to the "Matriculas"
 * message, whose handler reloads the table and rebuilds every row. OnAppearing drops that
 * subscription, so a reload happens only if the message arrives before this page shows again. In
 * tutorial mode a successful load goes straight to the create page.
 */
using System;
using System.Linq;
using Plugin.PushNotification;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MenuMatriculas : ToolbarPage
    {
        /// <summary>
        /// Set once in the constructor; only read after a successful load, to decide whether to
        /// open the create page at once.
        /// </summary>
        private readonly bool tutorial;
        /// <summary>
        /// Single view model for the page's lifetime; MatriculasCliente feeds every rebuild and
        /// Tarjetas goes to the create page.
        /// </summary>
        MatriculasViewModel ViewModel = new MatriculasViewModel();

        /// <summary>
        /// Only stores the flag; loading and layout wait for InicializarFormulario.
        /// </summary>
        public MenuMatriculas(bool tutorial = false)
        {
            this.tutorial = tutorial;
        }

        protected override async void InicializarFormulario()
        {
            //mostramos la pagina de loading
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            //inicializamos los datos de la pagina
            ViewModelMessage result = await ViewModel.InicializarDatos();
            // On failure the XAML is never built, so ListLayout stays unset on this path; the page
            // shows the message, ends the session for a bad token, and leaves.
            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                // The session is closed before the pop, so the pop runs after logout.
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                    await CerrarSesion();

                // The loading popup is still open here and is removed below, after the page pops.
                await Navigation.PopAsync();
            }
            else
            {
                // BindingContext is set before InitializeComponent so XAML bindings resolve
                // against the loaded view model straight away.
                BindingContext = ViewModel;

                InitializeComponent();
                // Clearing drops any children declared in XAML so the list holds only generated
                // rows.
                ListLayout.Children.Clear();

              
                // Rows appear in the same order as MatriculasCliente; an empty list leaves
                // ListLayout empty.
                foreach (var m in ViewModel.MatriculasCliente)
                {
                    View viewPlate = RenderMatricula(m);

                    ListLayout.Children.Add(viewPlate);
                }
            }

            //eliminamos la pagina de loading
            await PopupNavigation.Instance.PopAsync();

            // Both conditions are needed: a failed load has already popped this page, so the
            // create page must not be pushed.
            if (tutorial && result.Success)
            {
                //nos suscribimos a la finalizacion de la accion matricula
                MessagingCenter.Subscribe<object>(this, "Matriculas", OnPlatesChanged);

                // The subscription is made before the push so a "Matriculas" message sent by the
                // create page reaches OnPlatesChanged.
                await Navigation.PushAsync(new CrearMatricula(ViewModel.Tarjetas, -1, tutorial));

              
            }


        }
        /// <summary>
        /// Builds one row: a 5-column grid with 3 rows of 30, plus a fourth row of 20 when the
        /// plate belongs to an associated-entity member. Column 0 holds the large icon, columns 1-2
        /// the plate, card and discount text, column 3 the edit icon and column 4 the delete icon.
        /// </summary>
        View RenderMatricula(Matricula matricula)
        {
            var acc = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["MenuBoton2"],
                Margin = Constantes.M_xy_0_5,
                Padding = Constantes.M_xy_5_0,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions = {
                    new ColumnDefinition{Width=Constantes.Size40},
                    new ColumnDefinition{Width=Constantes.Size40},
                    new ColumnDefinition{Width=new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{Width=Constantes.Size40},
                    new ColumnDefinition{Width=Constantes.Size60},
                },
                RowDefinitions = {
                    new RowDefinition{Height=Constantes.Size30},
                    new RowDefinition{Height=Constantes.Size30},
                    new RowDefinition{Height=Constantes.Size30},
                   
                }
            };

            // Only an exact true adds the extra row; any other value keeps the three-row layout.
            if (matricula.MiembroEntidadAsociada == true)
            {
                var row = new RowDefinition { Height = Constantes.Size20 };
                acc.RowDefinitions.Add(row);
            }

         
            Label icon = new Label
            {
                Text = "\uf5de",
                Style = (Style)Application.Current.Resources["MenuIconStyle"],
                FontSize = Constantes.Size30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin=Constantes.M_5
            };


            Label headLabel = new Label
            {
                Text = "\uf09d",
                Style = (Style)Application.Current.Resources["MenuIconStyle"],
                FontSize = Constantes.Size14,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin=Constantes.M_5
            };

            // Placed in row 0 spanning columns 1-2, so it also sits under the status labels added
            // in column 2.
            Label plateNumberLabel = new Label
            {
                Text = matricula.NumeroMatricula,
                Style = (Style)Application.Current.Resources["MenuLabelStyle"],
                FontSize = Constantes.Size14,
                Margin = Constantes.M_all_10_5_0_5,
            };

            // Row 1, column 2, beside the small icon in column 1.
            Label cardNoLabel = new Label
            {
                Text = matricula.NumeroTarjeta,
                Style = (Style)Application.Current.Resources["MenuLabelStyle"],
                TextColor = Color.White,
                FontSize = Constantes.Size14
            };

            Label discountLabel = new Label
            {
                Text =  matricula.NombreDescuentoFormato,
                Style = (Style)Application.Current.Resources["MenuLabelStyle"],
                FontSize = Constantes.Size14,
                Margin = Constantes.M_all_10_5_0_5,
            };




            // IndexId carries the plate Id so the tap handler can find the record without keeping
            // a reference to the object.
            IndexLabel iconEdit = new IndexLabel
            {
                Text = "\uf303",
                Style = (Style)Application.Current.Resources["MenuIconStyle"],
                IndexId = matricula.Id,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin=Constantes.M_all_0_0_0_0,
                FontSize=Constantes.Size30,

            };

            var viewMatriculaEditar = new TapGestureRecognizer();
            viewMatriculaEditar.Tapped += MatriculaItemClicked;
            iconEdit.GestureRecognizers.Add(viewMatriculaEditar);

            // Builds the status labels for member plates; only the label that matches
            // EstadoMiembroEntidadAsociada is visible, so a state other than the three checked
            // shows none.
            if (matricula.MiembroEntidadAsociada == true)
            {
                Label textAsignacionPendiente = new Label
                {
                    Text = "\uf141 " + Language.MisDatos_EstudiantePendiente,
                    IsVisible = matricula.EstadoMiembroEntidadAsociada == EEstadoMiembroEntidadAsociada.NoVerificado,
                    FontFamily = (OnPlatform<string>)Application.Current.Resources["IconFont"],
                    FontSize = Constantes.Size11,
                    TextColor = Color.Orange,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                };

                Label textVerificado = new Label
                {
                    Text = "\uf058 " + Language.MisDatos_EstudianteVerificado,
                    IsVisible = matricula.EstadoMiembroEntidadAsociada == EEstadoMiembroEntidadAsociada.Verificado,
                    FontFamily = (OnPlatform<string>)Application.Current.Resources["IconFont"],
                    FontSize = Constantes.Size11,
                    TextColor = Color.Green,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                };

                Label textRechazado = new Label
                {
                    Text = "\uf057 " + Language.MisDatos_EstudianteRechazado,
                    IsVisible = matricula.EstadoMiembroEntidadAsociada == EEstadoMiembroEntidadAsociada.Rechazado,
                    FontFamily = (OnPlatform<string>)Application.Current.Resources["IconFont"],
                    FontSize = Constantes.Size11,
                    TextColor = Color.Red,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                };

                // Negative horizontal padding lets the banner run slightly past the stack's edges.
                StackLayout statusStackLayout = new StackLayout
                {
                    Padding = new Thickness(-5, 0),
                    Spacing = 0,
                    Margin = new Thickness(0,0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };

                Label labelType = new Label
                {
                    Text = Language.Matricula_Entidad_Asociada,
                    Style = (Style)Application.Current.Resources["MenuLabelStyle"],
                    FontSize = Constantes.Size14,
                    FontAttributes=FontAttributes.Bold,
                    Margin=Constantes.M_all_0_0_0_0,
                    BackgroundColor = Color.Yellow,
                    TextColor = Color.Black,
                    HorizontalTextAlignment=TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions=LayoutOptions.FillAndExpand,
                };

                statusStackLayout.Children.Add(labelType);
                // Row 3 is the extra row added above; the banner spans columns 0-3 and leaves
                // column 4 to the delete area.
                acc.Children.Add(statusStackLayout, 0, 3);
                Grid.SetColumnSpan(statusStackLayout, 4);
                // The three status labels share row 0, columns 2-3, on top of the plate number and
                // the edit icon; visibility keeps at most one of them showing.
                acc.Children.Add(textAsignacionPendiente, 2, 0);
                Grid.SetColumnSpan(textAsignacionPendiente, 2);
                acc.Children.Add(textVerificado, 2, 0);
                Grid.SetColumnSpan(textVerificado, 2);
                acc.Children.Add(textRechazado, 2, 0);
                Grid.SetColumnSpan(textRechazado, 2);

            }

            acc.Children.Add(icon, 0, 0);
            // Spans rows 0-2 only, so on member plates the banner row sits below it.
            Grid.SetRowSpan(icon, 3);
            acc.Children.Add(headLabel, 1, 1);
            acc.Children.Add(plateNumberLabel, 1, 0);
            Grid.SetColumnSpan(plateNumberLabel, 2);
            acc.Children.Add(cardNoLabel, 2, 1);
            acc.Children.Add(discountLabel, 1, 2);
            Grid.SetColumnSpan(discountLabel, 2);
            // Column 3, spanning rows 0-2, matching the tap target to the row's full height apart
            // from the banner.
            acc.Children.Add(iconEdit, 3, 0);
            Grid.SetRowSpan(iconEdit, 3);

            // Background strip in column 4 that holds the delete icon.
            StackLayout watchLayout = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["MenuFondo"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = Constantes.M_all_5_0_5min_0
            };

            // Same IndexId scheme as the edit icon, read back by DeleteItemClicked.
            IndexLabel iconDelete = new IndexLabel
            {
                Text = "\uf2ed",
                Style = (Style)Application.Current.Resources["MenuIconStyle"],
                IndexId = matricula.Id,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = Constantes.Size30,
                Margin = Constantes.M_all_10_25_10_0,

            };

            var viewMatriculaBorrar = new TapGestureRecognizer();
            viewMatriculaBorrar.Tapped += DeleteItemClicked;
            iconDelete.GestureRecognizers.Add(viewMatriculaBorrar);

            watchLayout.Children.Add(iconDelete);
            acc.Children.Add(watchLayout, 4, 0);
            // The delete strip spans the banner row too when one exists: 4 rows for member plates,
            // 3 otherwise.
            if (matricula.MiembroEntidadAsociada == true)
                Grid.SetRowSpan(watchLayout, 4);
            else
                Grid.SetRowSpan(watchLayout, 3);

            return acc;
        }


        /// <summary>
        /// Opens an empty create page; the push is not awaited, and the subscription that follows
        /// still happens before the new page can send its message.
        /// </summary>
        public void CrearClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CrearMatricula(ViewModel.Tarjetas, -1, false));

            //nos suscribimos a la finalizacion de la accion matricula
            MessagingCenter.Subscribe<object>(this, "Matriculas", OnPlatesChanged);

        }


        /// <summary>
        /// Reloads data first and only then clears and rebuilds every row, so the old rows stay on
        /// screen while ActualizarTabla runs.
        /// </summary>
        protected async void OnPlatesChanged(object s)
        {
            await ViewModel.ActualizarTabla();
            ListLayout.Children.Clear();


            foreach (var d in ViewModel.MatriculasCliente)
            {
                View payView = RenderMatricula(d);

                ListLayout.Children.Add(payView);
            }

        }


        public void MatriculaItemClicked(object sender, EventArgs e)
        {
            // The sender is the IndexLabel that owns the tap recognizer; any other sender is
            // ignored.
            IndexLabel iconEdit = sender as IndexLabel;
            if (iconEdit != null)
            {
                // Looks the plate up by Id in the current list; if it has gone since the row was
                // drawn, nothing happens.
                Matricula ma = ViewModel.MatriculasCliente.FirstOrDefault(x => x.Id == iconEdit.IndexId);
                if (ma != null)
                {
                    // The subscription follows the push, as in CrearClicked, so edits made on that
                    // page trigger a reload here.
                    Navigation.PushAsync(new EditarMatricula(ma));
                    //nos suscribimos a la finalizacion de la accion matricula
                    MessagingCenter.Subscribe<object>(this, "Matriculas", OnPlatesChanged);
                }
            }
        }


        public async void DeleteItemClicked(object sender, EventArgs e)
        {
            IndexLabel del = sender as IndexLabel;
            if (del != null)
            {
                // Confirmation text is built from the tapped plate's number found by Id; a No
                // answer leaves the list untouched.
                if (await DisplayAlert(Language.Atencion, string.Format(Language.Mensaje_BorrarMatriculaConfirmacion, ViewModel.MatriculasCliente.FirstOrDefault(x => x.Id == del.IndexId).NumeroMatricula), Language.Si, Language.No))
                {
                    ViewModelMessage result = await ViewModel.EliminarMatricula(del.IndexId);
                    // Failure handling follows the load path: show the message, end the session on
                    // a bad token, then pop the page.
                    if (!result.Success)
                    {
                        await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                        if (result.Code == ResponseResults.TOKEN_INCORRECT)
                            await CerrarSesion();

                        await Navigation.PopAsync();
                    }
                    else
                        await DisplayAlert(Language.Informacion, Language.Mensaje_MatriculaEliminada, Language.Aceptar);



                    // The list is rebuilt after both outcomes, from whatever MatriculasCliente
                    // holds once EliminarMatricula returns; no reload call is made here.
                    ListLayout.Children.Clear();


                    foreach (var d in ViewModel.MatriculasCliente)
                    {
                        View payView = RenderMatricula(d);

                        ListLayout.Children.Add(payView);
                    }
                }
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Takes the iOS safe-area insets as page padding but zeroes the bottom so content
            // reaches the lower edge.
            Thickness safeInsets = On<iOS>().SafeAreaInsets();
            safeInsets.Bottom = 0;
            Padding = safeInsets;

            SetTitle(Language.MenuMatriculas_Titulo);

         
            // Runs every time the page reappears, so a subscription made before pushing a child
            // page lasts only while that page covers this one.
            MessagingCenter.Unsubscribe<object>(this, "Matriculas");

        }


    }
}
