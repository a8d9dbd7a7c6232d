/*
 * Shows parking locations as map pins and as a list filtered by city, and keeps the picker, the
 * list, the pins and the map region in step. InicializarFormulario loads the data under a loading
 * popup. It leaves the page on failure or on missing location permission. Otherwise it builds the
 * controls, wires their handlers, draws every pin and centers the map, first on the country
 * default and then on the device position. The city picker, list taps and pin clicks all go
 * through ViewModel.Aparcamiento, the one selected park, whose IsSelected flag is moved from the
 * old park to the new one. On iOS a pin click also stores a destination for the navigation button.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using Pegasus.Griffin.Recursos;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;
using Plugin.Geolocator;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Localizador : ToolbarPage
    {
        /// <summary>
        /// Holds the city list, all parks, the parks of the chosen city, the Zoom radius in
        /// kilometers and the currently selected park.
        /// </summary>
        private ViewModels.LocalizadorViewModel ViewModel = new ViewModels.LocalizadorViewModel();
        /// <summary>
        /// Latitude, Longitude and LocationName are written only by OnPinSelected on iOS and read
        /// by OnGoToButtonPressed; they stay 0, 0 and null until a pin is clicked.
        /// </summary>
        private double Latitude;
        private double Longitude;
        private string LocationName;

        /// <summary>
        /// InitializeComponent is not called here but later in InicializarFormulario, after the
        /// data loads and permission is granted, so the named controls do not exist before then.
        /// </summary>
        public Localizador()
        {
            
        }
        protected override async void InicializarFormulario()
        {
            // Each branch below falls through to the single PopAsync at the end, which removes
            // this popup unless an exception escapes first.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            var response = await ViewModel.InicializarDatos();
            if (response.Success == false)
            {
                // An outdated version gets an information alert and a store link instead of an
                // error alert.
                if (response.Code != ResponseResults.VERSION_UNUPDATED)
                {
                    await DisplayAlert(
                                       Language.ERROR,
                                       response.Message,
                                       Language.Aceptar);
                }
                else
                {
                    await DisplayAlert(
                                       Language.Informacion,
                                       response.Message,
                                       Language.Aceptar);

                    // "AND" selects the Android store URL; any other platform value selects the
                    // iOS one.
                    await Launcher.OpenAsync(new System.Uri(Utils.ObtenerPlataforma() == "AND" ? ModGlobal.AndroidStoreURL : ModGlobal.iOSStoreURL));
                }
                // This check is separate from the one above, so an incorrect token first gets the
                // error alert and then the session is closed.
                if (response.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                // Every failed load leaves the page.
                await Navigation.PopAsync();
            }
            else
            {
                // The context is set before InitializeComponent, so the bindings created there
                // resolve against the view model.
                BindingContext = ViewModel;

                var havePermission = await ObtenerPermisos();
                if (havePermission)
                {                   
                    InitializeComponent();                                   

                    CityPicker.ItemsSource = ViewModel.Ciudades;
                    // Handlers are attached here because the controls exist only after
                    // InitializeComponent.
                    CityPicker.SelectedIndexChanged += OnPickerSelectedIndexChanged;

                    ParksView.ItemsSource = ViewModel.AparcamientosSeleccionados;
                    ParksView.ItemSelected += OnParkSelected;

                    // CustomPins must exist before DibujarAparcamientos adds to it.
                    Mapa.CustomPins = new List<SuperMarkerPin>();
                    DibujarAparcamientos();

                    // The map first gets the country default region with a radius of
                    // ViewModel.Zoom kilometers, so it still has a region if geolocation fails.
                    Mapa.MoveToRegion(MapSpan.FromCenterAndRadius(ModGlobal.PaisActual.PosicionMapsDefecto, Distance.FromKilometers(ViewModel.Zoom)));

                    var locator = CrossGeolocator.Current;

                    try
                    {
                        // The device fix waits up to 12 seconds; any exception, such as a timeout,
                        // is swallowed and the default region stays.
                        if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
                        {
                            var LocationObject = await locator.GetPositionAsync(TimeSpan.FromSeconds(12), null, false);
                            Mapa.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(LocationObject.Latitude, LocationObject.Longitude), Distance.FromKilometers(ViewModel.Zoom)));
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                {
                    // Without permission the page shows an error and closes.
                    await DisplayAlert(
                        Language.ERROR,
                        Language.ERROR_LocalizadorSinPermisos,
                        Language.Aceptar);

                    await Navigation.PopAsync();
                }                                           
            }
                       
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Returns true at once if permission is already granted. A Denied status on iOS returns
        /// false without asking. Otherwise it may show the rationale alert, then requests
        /// permission and reports whether it was granted.
        /// </summary>
        protected async Task<bool> ObtenerPermisos()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                return true;
            }

            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS once a permission has been denied it may not be requested again from the application
                return false;
            }

            if (Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>())
            {
                // The user dismisses this alert before the system permission prompt appears.
                await DisplayAlert(
                    Language.Informacion,
                    Language.Permisos_Ubicacion,
                    Language.Aceptar);
            }

            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            return (status == PermissionStatus.Granted);
        }

        /// <summary>
        /// Adds one pin for every park in ViewModel.Aparcamientos, not only those of the chosen
        /// city. GeoLocationX is used as latitude and GeoLocationY as longitude. ClassId carries
        /// the park Id as text, which OnPinSelected matches on.
        /// </summary>
        protected void DibujarAparcamientos()
        {
            foreach (Aparcamiento parking in ViewModel.Aparcamientos)
            {
                var position = new Position(
                    decimal.ToDouble(parking.GeoLocationX),
                    decimal.ToDouble(parking.GeoLocationY));

                SuperMarkerPin pin = new SuperMarkerPin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = parking.Nombre,
                    ClassId = parking.Id.ToString(),
                    FreeSpaces = parking.PlazasLibres,
                    MaxSpaces = parking.Plazas,
                    RecievesFreeSpaces = parking.RecibePlazasLibres
                };

                pin.MarkerClicked += OnPinSelected;

                Mapa.Pins.Add(pin);
                // Each pin goes into both Mapa.Pins and Mapa.CustomPins.
                Mapa.CustomPins.Add(pin);
            }
        }

        /// <summary>
        /// Acts only when the sender is a Picker whose selected item is a string. The view model
        /// refills AparcamientosSeleccionados for that city, and the map moves to the first park of
        /// that list; an empty list leaves the map where it is.
        /// </summary>
        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;

            if (picker != null)
            {
                var text = picker.SelectedItem as String;

                if (text != null)
                {
                    ViewModel.SeleccionarCiudad(text);

                    if (ViewModel.AparcamientosSeleccionados.Count > 0)
                    {
                        Mapa.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(
                            decimal.ToDouble(ViewModel.AparcamientosSeleccionados[0].GeoLocationX),
                            decimal.ToDouble(ViewModel.AparcamientosSeleccionados[0].GeoLocationY)),
                            Distance.FromKilometers(ViewModel.Zoom)));

                        // On iOS the navigation button is hidden after a city change;
                        // OnPinSelected shows it again.
                        if(Device.RuntimePlatform == Device.iOS)
                        {
                            GoToButton.IsVisible = false;
                            GoToButton.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the IsSelected flag from the previous park to the tapped one and centers the map
        /// on it.
        /// </summary>
        private void OnParkSelected(object sender, EventArgs e)
        {
            var parking = ParksView.SelectedItem as Aparcamiento;

            if (parking != null)
            {
                if (ViewModel.Aparcamiento != null)
                {
                    ViewModel.Aparcamiento.IsSelected = false;
                }

                ViewModel.Aparcamiento = parking;
                ViewModel.Aparcamiento.IsSelected = true;

                var position = new Position(decimal.ToDouble(parking.GeoLocationX), decimal.ToDouble(parking.GeoLocationY));

                Mapa.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromKilometers(ViewModel.Zoom)));

            }

            // Clearing the selection lets the same row be tapped again; the null selection this
            // raises is skipped by the null check.
            ParksView.SelectedItem = null;
        }

        /// <summary>
        /// First searches the current city list. A match set as ParksView.SelectedItem runs
        /// OnParkSelected, which marks the park and recenters the map. For example, a pin with
        /// ClassId "7" whose park belongs to another city misses the list search, is found among
        /// all parks, and its city is then chosen in the picker.
        /// </summary>
        private void OnPinSelected(object sender, EventArgs e)
        {
            var parkingPin = sender as Pin;

            if (parkingPin != null)
            {
                // Busco en la lista de los aparcamientos seleccionados
                var found = false;
                foreach (Aparcamiento parking in ParksView.ItemsSource)
                {
                    if (parking.Id.ToString().Equals(parkingPin.ClassId))
                    {
                        ParksView.SelectedItem = parking;
                        found = true;
                        break;
                    }
                }

                if (found == false)
                {
                    // Busco todo en todos los aparcamientos
                    Aparcamiento aparcamiento = null;
                    foreach (Aparcamiento parking in ViewModel.Aparcamientos)
                    {
                        if (parking.Id.ToString().Equals(parkingPin.ClassId))
                        {
                            aparcamiento = parking;
                            break;
                        }
                    }

                    // Si lo he encontrado selecciono la ciudad choco con el listener y me aplica esa ciudad
                    // en la lista seleccionada, y me busca en el pin.
                    if (aparcamiento != null)
                    {
                        foreach (string ciudad in CityPicker.ItemsSource)
                        {
                            if (aparcamiento.NombreCiudad == ciudad)
                            {

                                CityPicker.SelectedItem = ciudad;

                                if (ViewModel.Aparcamiento != null)
                                {
                                    ViewModel.Aparcamiento.IsSelected = false;
                                }

                                // The park is marked here directly, because it is never set as the
                                // list's SelectedItem on this path.
                                ViewModel.Aparcamiento = aparcamiento;
                                ViewModel.Aparcamiento.IsSelected = true;
                                break;
                            }
                        }
                    }

                }

                // This runs after any city change above, so the button that the picker handler hid
                // on iOS is shown again, pointing at the clicked pin.
                if(Device.RuntimePlatform == Device.iOS)
                {
                    GoToButton.IsVisible = true;
                    GoToButton.IsEnabled = true;
                    Latitude = parkingPin.Position.Latitude;
                    Longitude = parkingPin.Position.Longitude;
                    LocationName = parkingPin.Label;

                }
                
                
            }
        }
        /// <summary>
        /// Opens the device maps app with driving directions to the stored pin position; if opening
        /// fails the error is ignored and nothing happens.
        /// </summary>
        protected async void OnGoToButtonPressed(object sender, EventArgs e)
        {            
            Location location = new Location(Latitude, Longitude);
            var options = new MapLaunchOptions { Name = LocationName, NavigationMode = NavigationMode.Driving };

            try
            {
                await Xamarin.Essentials.Map.OpenAsync(location, options);
            }
            catch (Exception)
            {
                // The map could not be opened.
            }
        }

        protected void OnServicesTapped(object sender, EventArgs e)
        {
            // Nothing happens until a park has been selected; the push is not awaited.
            if (ViewModel.Aparcamiento != null)
            {
                Navigation.PushAsync(new Caracteristicas(ViewModel.Aparcamiento));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The title is set again each time the page appears.
            SetTitle(Language.Localizador_Titulo);
        }
    }
}
