/*
 * Drives the car park finder. InicializarDatos first checks the server version, and only when it
 * matches does it load the car parks, build the sorted city list and fetch the map zoom.
 * SeleccionarCiudad then fills AparcamientosSeleccionados with one city's car parks and clears any
 * selected car park. Nombre and Descripcion read and write through the selected Aparcamiento.
 * SeleccionarCiudad and OrdenarAparcamientosPorCiudad use collections created in InicializarDatos,
 * so a successful load must come first.
 */
using Plugin.PushNotification;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.RequestModels;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Pegasus.Griffin.ViewModels
{
    class LocalizadorViewModel : BaseViewModel
    {

        public ObservableCollection<string> Ciudades;
        public ObservableCollection<Aparcamiento> AparcamientosSeleccionados;
        /// <summary>
        /// Nombre and Descripcion are read from the selected car park, so changing it raises change
        /// notifications for both.
        /// </summary>
        public Aparcamiento Aparcamiento
        {
            get
            {
                return _aparcamiento;
            }
            set
            {
                _aparcamiento = value;
                OnPropertyChanged(nameof(Nombre));
                OnPropertyChanged(nameof(Descripcion));
            }
        }
        /// <summary>
        /// Null when no car park is selected.
        /// </summary>
        public string Nombre
        {
            get
            {
                return this.Aparcamiento?.Nombre;
            }
            // Writes into the selected car park, so a car park must be selected before this is
            // set.
            set
            {
                this.Aparcamiento.Nombre = value;
                OnPropertyChanged(nameof(Nombre));
            }
        }


        public string Descripcion
        {
            get
            {
                return this.Aparcamiento?.Descripcion;
            }
            set
            {
                this.Aparcamiento.Descripcion = value;
                OnPropertyChanged(nameof(Descripcion));
            }
        }

        private Aparcamiento _aparcamiento;
        public List<Aparcamiento> Aparcamientos;

        public int Zoom { get; set; }

        /// <summary>
        /// A failed version request or an outdated version returns an error before any car parks
        /// are requested.
        /// </summary>
        public async override Task<ViewModelMessage> InicializarDatos()
        {
            ApiResponse<string> versionResult = await ApiServices.ComprobarVersion();
            if (!versionResult.Success)     //Error obteniendo la versión del Server, lo indico al cliente
            {
                return ViewModelMessage.ErrorMessage(versionResult.ResultMessage, versionResult.ResultEnum);
            }

            if (!Utils.VersionCorrecta(versionResult.Data)) //Versión no correcta, necesito actualizar, lo indico al cliente
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_Version, ResponseResults.VERSION_UNUPDATED);
            }


            ApiResponse<List<Aparcamiento>> aparcamientosResponse = await ApiServices.ObtenerAparcamientos();
            // On failure, Aparcamientos, Ciudades and AparcamientosSeleccionados keep whatever
            // they held before. The response is still wrapped and returned below.
            if (aparcamientosResponse.Success) //Si los aparcamientos se han obtenido correctamente
            {
                Aparcamientos = aparcamientosResponse.Data;
                AparcamientosSeleccionados = new ObservableCollection<Aparcamiento>();
                Ciudades = new ObservableCollection<string>();
                OrdenarAparcamientosPorCiudad();

                // Assigns the field directly, so no change notifications are raised for Nombre or
                // Descripcion here.
                _aparcamiento = null;

                Zoom = await ApiServices.ObtenerZoom();
            }

            return new ViewModelMessage(aparcamientosResponse);

        }

        /// <summary>
        /// Collects each distinct trimmed city name, then sorts with the default string comparer.
        /// For example, "Madrid ", "Bilbao" and "Madrid" become Bilbao, Madrid.
        /// </summary>
        protected void OrdenarAparcamientosPorCiudad()
        {
            foreach (var aparcamiento in Aparcamientos)
            {
                if (!Ciudades.Contains(aparcamiento.NombreCiudad.Trim()))
                {
                    Ciudades.Add(aparcamiento.NombreCiudad.Trim());
                }
            }
            List<string> sortedList = new List<string>(Ciudades);
            sortedList.Sort();
            // Refills the existing collection rather than replacing it, so anything bound to
            // Ciudades sees the sorted order.
            Ciudades.Clear();
            for (int i = 0; i < sortedList.Count; i++)
            {
                Ciudades.Add(sortedList[i]);
            }

        }


        /// <summary>
        /// Matches the trimmed city name exactly, with case counted, against the given name. Any
        /// previously selected car park has IsSelected cleared and is unselected.
        /// </summary>
        public void SeleccionarCiudad(string ciudad)
        {
            AparcamientosSeleccionados.Clear();
            foreach (var aparcamiento in Aparcamientos)
            {
                if (aparcamiento.NombreCiudad.Trim() == ciudad)
                {
                    AparcamientosSeleccionados.Add(aparcamiento);
                }
            }

            if (this.Aparcamiento != null)
            {
                this.Aparcamiento.IsSelected = false;
                this.Aparcamiento = null;
            }
        }

    }
}
