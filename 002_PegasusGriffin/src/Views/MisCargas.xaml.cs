/*
 * Shows the user's charge records as a scrolling list of cards built in code, with paging as the
 * user scrolls. InicializarFormulario loads the first page through the view model while a loading
 * popup is shown, then binds the page, builds the XAML and renders each Carga into ListLayout.
 * When the loaded count equals ViewModel.Registers, a spinner item is appended as the last child
 * and OnLayoutScrolled is attached to ListScroll. Scrolling near the bottom calls CargarMas, which
 * swaps the spinner for the items in ToAdd. BuscarCargas reruns the query and resets the list, the
 * scroll handler and the Scrolling flag.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisCargas : ToolbarPage
    {
        /// <summary>
        /// Guards CargarMas against overlapping calls: Scrolled fires many times while the user
        /// drags near the bottom, and without the flag several fetches for the same page could run
        /// at once.
        /// </summary>
        private bool Scrolling;

        /// <summary>
        /// Created with the page and holds the list state the page reads and changes: Cargas,
        /// ToAdd, Pages and Registers.
        /// </summary>
        private MisCargasViewModel ViewModel = new MisCargasViewModel();

        /// <summary>
        /// InitializeComponent is not called here but in InicializarFormulario after the data
        /// loads, so ListLayout and ListScroll are not set until then.
        /// </summary>
        public MisCargas()
        {
            
        }

        /// <summary>
        /// The loading popup pushed first is popped at the end on both branches. On failure the
        /// method shows the error, ends the session if the token was rejected, and leaves the page
        /// without building the XAML.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            ViewModelMessage resultado = await ViewModel.InicializarDatos();

            if (!resultado.Success)
            {
                await DisplayAlert(Language.ERROR, resultado.Message, Language.Aceptar);

                // A rejected token ends the session before the page is popped.
                if (resultado.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                await Navigation.PopAsync();
            } else
            {
                // BindingContext is set before InitializeComponent so that the XAML bindings
                // resolve against the already-loaded view model when the elements are created.
                BindingContext = ViewModel;

                InitializeComponent();
                ViewModel.ConfigurarCabecera(Language.MisCargas_Subtitulo, "\uF3FD", null);

                // Removes any children declared in the XAML, so the layout holds only the rendered
                // cards.
                ListLayout.Children.Clear();

                foreach (var carga in ViewModel.Cargas)
                {
                    ListLayout.Children.Add(RenderCharges(carga));
                }

                // A full first page suggests more records may exist. For example, with Registers
                // 20 and 20 loaded, the spinner and scroll handler are added; with 13 loaded,
                // paging never starts.
                if (ViewModel.Cargas.Count == ViewModel.Registers)
                {
                    ListLayout.Children.Add(RenderLoadingItem());

                    ListScroll.Scrolled += OnLayoutScrolled;
                }
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Handler for the search action. It resets paging from scratch after the view model
        /// reloads Cargas.
        /// </summary>
        protected async void BuscarCargas(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            await ViewModel.BuscarCargas();

            ListLayout.Children.Clear();
            // Detaching before the conditional attach keeps at most one subscription, because `-=`
            // does nothing if the handler is not attached and a second `+=` would fire CargarMas
            // twice per scroll.
            ListScroll.Scrolled -= OnLayoutScrolled;
            // Clearing the flag lets paging resume even if an earlier fetch failed and left it
            // set.
            Scrolling = false;

            foreach (var carga in ViewModel.Cargas)
            {
                ListLayout.Children.Add(RenderCharges(carga));
            }

            if (ViewModel.Cargas.Count == ViewModel.Registers)
            {
                ListLayout.Children.Add(RenderLoadingItem());

                ListScroll.Scrolled += OnLayoutScrolled;
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Loads the next page and renders it below the cards already shown. Whether paging
        /// continues depends on `Pages * Registers == Cargas.Count`, so new items count only if
        /// Cargas has grown by them. For example, with Registers 20 and Cargas at 40 after the
        /// second page, Pages becomes 2 and 40 == 40 keeps paging, while 27 would stop it.
        /// </summary>
        protected async void CargarMas()
        {
            if (!Scrolling)
            {
                Scrolling = true;

                ViewModelMessage result = await ViewModel.CargarMasCargas();

                if (result.Success)
                {
                    // Removes the spinner, which is the last child, so the new cards go where it
                    // was and the spinner can be re-added below them. After a failed fetch the
                    // spinner stays in place.
                    ListLayout.Children.RemoveAt(ListLayout.Children.Count - 1);

                    if (ViewModel.ToAdd.Count > 0)
                    {
                        foreach (var carga in ViewModel.ToAdd)
                        {
                            ListLayout.Children.Add(RenderCharges(carga));
                        }

                        // ToAdd is emptied so the next fetch does not render these cards again.
                        ViewModel.ToAdd.Clear();
                        ViewModel.Pages++;

                        if (ViewModel.Pages * ViewModel.Registers == ViewModel.Cargas.Count)
                        {
                            ListLayout.Children.Add(RenderLoadingItem());
                        }
                        else
                        {
                            // A short page means the records are exhausted. The spinner is already
                            // gone, and detaching the handler stops further fetches.
                            ListScroll.Scrolled -= OnLayoutScrolled;
                        }
                    } else
                    {
                        // An empty page also ends paging, leaving no spinner at the bottom.
                        ListScroll.Scrolled -= OnLayoutScrolled;
                    }

                    // The flag is cleared only on success, so after a failed fetch it stays set
                    // and this method does nothing more until a new search clears it.
                    Scrolling = false;
                }
            }
        }

        /// <summary>
        /// `ContentSize.Height - Height` is the largest ScrollY. For example, content 2000 high in
        /// an 800-high viewport gives 1200, so CargarMas is called once ScrollY comes within Size50
        /// of 1200.
        /// </summary>
        private void OnLayoutScrolled(object sender, ScrolledEventArgs e)
        {
            if ((ListScroll.ContentSize.Height - ListScroll.Height) <= e.ScrollY + Constantes.Size50)
            {
                CargarMas();
            }
        }

        /// <summary>
        /// Builds one card as a two-column grid. Rows 0 to 3 hold label pairs, an optional row 4
        /// holds the error across both columns, and a 1-high last row holds the separator.
        /// </summary>
        private View RenderCharges(Carga carga)
        {
            Grid grid = new Grid()
            {
                RowSpacing = 0
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            // This extra row must match the error label added further down. Otherwise the
            // separator would land in a 20-high row.
            if (!string.IsNullOrEmpty(carga.Error))
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size20 });
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = 1 });

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            StackLayout stackLayout00 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            Label lblIcon1 = new Label()
            {
                Text = "\uF5DE",
                Style = (Style)Application.Current!.Resources["FormIconStyle"],
                FontSize = Constantes.Size12,
                VerticalOptions = LayoutOptions.Center
            };

            Label lblText1 = new Label()
            {
                Text = carga.Matricula,
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            stackLayout00.Children.Add(lblIcon1);
            stackLayout00.Children.Add(lblText1);
            grid.Children.Add(stackLayout00, 0, 0);

            StackLayout stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            Label lblIcon2 = new Label()
            {
                Text = "\uF540",
                Style = (Style)Application.Current!.Resources["FormIconStyle"],
                FontSize = Constantes.Size12,
                VerticalOptions = LayoutOptions.Center
            };

            Label lblText2 = new Label()
            {
                Text = carga.Aparcamiento,
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            stackLayout.Children.Add(lblIcon2);
            stackLayout.Children.Add(lblText2);
            grid.Children.Add(stackLayout, 1, 0);

            StackLayout stackLayout01 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            Label lblIcon3 = new Label()
            {
                Text = "\uF101",
                Style = (Style)Application.Current!.Resources["FormIconStyle"],
                FontSize = Constantes.Size12,
                VerticalOptions = LayoutOptions.Center
            };

            Label lblText3 = new Label()
            {
                Text = carga.FechaInicio == null ? Language.NuevaCarga_NoIniciada : carga.FechaInicio.Value.ToString("dd/MM/yyyy HH:mm"),
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            stackLayout01.Children.Add(lblIcon3);
            stackLayout01.Children.Add(lblText3);
            grid.Children.Add(stackLayout01, 0, 1);

            StackLayout stackLayout10 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            Label lblIcon4 = new Label()
            {
                Text = "\uF100",
                Style = (Style)Application.Current!.Resources["FormIconStyle"],
                FontSize = Constantes.Size12,
                VerticalOptions = LayoutOptions.Center
            };

            Label lblText41 = new Label()
            {
                Text = carga.FechaFin == null ? Language.MisCargas_Proceso : carga.FechaFin.Value.ToString("dd/MM/yyyy HH:mm:ss"),
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            // Highlights a running charge by making both its icon and its text green and bold.
            if (carga.FechaFin == null)
            {
                lblIcon4.TextColor = (Color)Application.Current!.Resources["MenuVerde"];
                lblText41.TextColor = (Color)Application.Current!.Resources["MenuVerde"];
                lblIcon4.FontAttributes = FontAttributes.Bold;
                lblText41.FontAttributes = FontAttributes.Bold;
            }

            stackLayout10.Children.Add(lblIcon4);
            stackLayout10.Children.Add(lblText41);
            grid.Children.Add(stackLayout10, 1, 1);

            StackLayout stackLayout20 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            Label lblIcon5 = new Label()
            {
                Text = "\uF3FD",
                Style = (Style)Application.Current!.Resources["FormIconStyle"],
                FontSize = Constantes.Size12,
                VerticalOptions = LayoutOptions.Center
            };

            Label lblText5 = new Label()
            {
                Text = $"{carga.VelocidadFormato:0.00} kW",
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            stackLayout20.Children.Add(lblIcon5);
            stackLayout20.Children.Add(lblText5);
            grid.Children.Add(stackLayout20, 0, 2);

            StackLayout stackLayout21 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };

            // Uses the IPKHIconFont2 family in place of the one set by the icon style, so this
            // glyph comes from a different font.
            Label lblIcon6 = new Label()
            {
                Text = "c",
                Style = (Style)Application.Current!.Resources["FormIconStyle"],
                FontFamily = (OnPlatform<string>)Application.Current!.Resources["IPKHIconFont2"],
                FontSize = Constantes.Size12,
                VerticalOptions = LayoutOptions.Center
            };

            Label lblText6 = new Label()
            {
                Text = carga.NombreDispositivo,
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            stackLayout21.Children.Add(lblIcon6);
            stackLayout21.Children.Add(lblText6);
            grid.Children.Add(stackLayout21, 1, 2);

            StackLayout stackLayout30 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            Label lblText7 = new Label()
            {
                Text = Language.MisCargas_Consumo,
                Style = (Style)Application.Current!.Resources["FormLabelStyle"],
                FontSize = Constantes.Size10,
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_0_2
            };

            Label lblText8 = new Label()
            {
                Text = $"{carga.Consumo:0.00} kWh",
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            stackLayout30.Children.Add(lblText7);
            stackLayout30.Children.Add(lblText8);
            grid.Children.Add(stackLayout30, 0, 3);

            StackLayout stackLayout31 = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            Label lblText9 = new Label()
            {
                Text = Language.MisCargas_Importe,
                Style = (Style)Application.Current!.Resources["FormLabelStyle"],
                FontSize = Constantes.Size10,
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_0_2
            };

            Label lblText10 = new Label()
            {
                Text = ModGlobal.PaisActual.FormatearImporte(carga.Coste),
                Style = (Style)Application.Current!.Resources["FormTextStyle"],
                VerticalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_5_2
            };

            stackLayout31.Children.Add(lblText9);
            stackLayout31.Children.Add(lblText10);
            grid.Children.Add(stackLayout31, 1, 3);

            // Tracks the separator row: 4 without an error and 5 with one, which is always the
            // last row defined above.
            int row = 4;
            if (!string.IsNullOrEmpty(carga.Error))
            {
                Label lblText11 = new Label()
                {
                    Text = carga.Error,
                    Style = (Style)Application.Current!.Resources["FormLabelStyle"],
                    FontSize = Constantes.Size10,
                    TextColor = (Color)Application.Current!.Resources["MenuRojo"],
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = Constantes.M_xy_0_2
                };

                // The arguments are left, right, top and bottom, so the error spans columns 0 and
                // 1 in row 4. Long text is cut at the end, not wrapped.
                grid.Children.Add(lblText11, 0, 2, 4, 5);

                row++;
            }


            // The separator spans both columns in the 1-high row, drawing a thin line under the
            // card.
            grid.Children.Add(new BoxView
            {
                BackgroundColor = (Color)Application.Current!.Resources["FormSeparador"]
            }, 0, 2, row, row+1);

            return grid;
        }

        /// <summary>
        /// Spinner placeholder shown while more pages may exist. CargarMas removes it by position,
        /// so it must stay the last child of ListLayout.
        /// </summary>
        private View RenderLoadingItem()
        {
            StackLayout stackLayout = new StackLayout()
            {
                HeightRequest = Constantes.Size50
            };

            ActivityIndicator activityIndicator = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                Color = (Color)Application.Current!.Resources["FormTexto1"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            stackLayout.Children.Add(activityIndicator);

            return stackLayout;
        }

        /// <summary>
        /// Sets the title and header each time the page appears, for example when returning from
        /// another page. The header is also set in InicializarFormulario once the data has loaded.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.MisCargas_Titulo);

            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.MisCargas_Subtitulo, "\uF3FD", null);
            }
        }
    }
}
