/*
 * Backs a customer profile form: InicializarDatos loads the profile and advertising preference
 * into an editable PerfilRequest, and the bound properties read and write that request directly.
 * Country, province and city pickers are kept as pairs of parallel lists, ids and names in the
 * same order, so a picker index maps to an id by position. The order of calls matters:
 * InicializarDatos creates the request and the lists, InicializarListas fills countries, and
 * ActualizarListas then cascades provinces and cities for the selected country.
 * GuardarDatosCliente checks the request, the email confirmation and, on a first save, acceptance
 * of terms before sending.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.Entidades;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pegasus.Griffin.ViewModels
{
    public class DatosClienteViewModel : BaseViewModel
    {
        /// <summary>
        /// Editable copy of the profile; it exists only after InicializarDatos succeeds on both
        /// calls, and every bound property except ConfirmaEmail and AceptarTerminos reads and
        /// writes it.
        /// </summary>
        private PerfilRequest PerfilRequest;

        /// <summary>
        /// Profile as loaded from the server; only NumeroCliente reads it after initialization.
        /// </summary>
        private PerfilResponse PerfilResponse;
        
        public String NumeroCliente { get { return PerfilResponse.ClientId.ToString(); } }

        public String NombreCliente
        {
            get { return PerfilRequest.Nombre; }
            set
            {
                PerfilRequest.Nombre = value;
                OnPropertyChanged("NombreCliente");
            }
        }

        public String ApellidoCliente
        {
            get { return PerfilRequest.Apellido; }
            set
            {
                PerfilRequest.Apellido = value;
                OnPropertyChanged("ApellidoCliente");
            }
        }

        public String NIFCliente
        {
            get { return PerfilRequest.NIF; }
            set
            {
                PerfilRequest.NIF = value;
                OnPropertyChanged("NIFCliente");
            }
        }

        public DateTime FechaNacimiento
        {
            get { return PerfilRequest.FechaNacimiento; }
            set
            {
                PerfilRequest.FechaNacimiento = value;
                OnPropertyChanged("FechaNacimiento");
            }
        }

        /// <summary>
        /// Latest allowed birth date, recomputed on each read as the current time minus 18 years.
        /// </summary>
        public DateTime FechaMaxima
        {
            get { return DateTime.Now.AddYears(-18); }
        }

        public String EmailCliente
        {
            get { return PerfilRequest.Email; }
            set
            {
                // Stored trimmed, so GuardarDatosCliente compares it against the confirmation
                // after trimming only that side.
                PerfilRequest.Email = value.Trim();
                OnPropertyChanged("EmailCliente");
            }
        }

        public String TelefonoCliente
        {
            get { return PerfilRequest.Telefono; }
            set
            {
                PerfilRequest.Telefono = value;
                OnPropertyChanged("TelefonoCliente");
            }
        }

        private String _confirmaEmail;

        public String ConfirmaEmail
        {
            get { return _confirmaEmail; }
            set { _confirmaEmail = value;
                OnPropertyChanged("ConfirmaEmail");
            }
        }

        public ObservableCollection<EntidadAsociada> EntidadesAsociadas { get; set; }

        public String CodigoPostal
        {
            get { return PerfilRequest.CodigoPostal; }
            set
            {
                PerfilRequest.CodigoPostal = value;
                OnPropertyChanged("CodigoPostal");
            }
        }

        /// <summary>
        /// Picker indexes start at -1, meaning nothing is selected; the setters below write an id
        /// into the request only for indexes of 0 or more.
        /// </summary>
        private int _ciudad = -1;

        public ObservableCollection<String> NombresCiudades;
        public ObservableCollection<String> NombresProvincias;
        public ObservableCollection<String> NombresPaises;

        /// <summary>
        /// Ids in the same order as the matching Nombres* collection, so the name at index i
        /// belongs to the id at index i.
        /// </summary>
        private List<int> Ciudades;
        private List<int> Provincias;
        private List<int> Paises;

        public int Ciudad
        {
            get
            {
                return _ciudad;
            }
            set
            {
                _ciudad = value;
                // Converts the picker index into a city id through the parallel list; -1 leaves
                // the request's city unchanged.
                if (value >= 0)
                    PerfilRequest.Ciudad = Ciudades[value];
                OnPropertyChanged("Ciudad");
            }
        }

        public int Provincia
        {
            get
            {
                return _provincia;
            }
            set
            {
                if (value >= 0)
                    PerfilRequest.Provincia = Provincias[value];
                _provincia = value;
                OnPropertyChanged("Provincia");
            }
        }

        private int _provincia = -1;

        public int Pais
        {
            get
            {
                return _pais;
            }
            set
            {
                if (value >= 0)
                    PerfilRequest.Pais = Paises[value];
                _pais = value;
                OnPropertyChanged("Pais");
            }
        }

        private int _pais = -1;

        private bool _aceptarTerminos;

        public bool AceptarTerminos
        {
            get { return _aceptarTerminos; }
            set { _aceptarTerminos = value;
                OnPropertyChanged("AceptarTerminos");
            }
        }

        public bool AceptarPublicidad
        {
            // A missing advertising preference reads as false.
            get { return PerfilRequest.Publicidad.GetValueOrDefault(); }
            set { PerfilRequest.Publicidad = value;
                OnPropertyChanged("AceptarPublicidad");
            }
        }



        public override async Task<ViewModelMessage> InicializarDatos()
        {
            var response = await ApiServices.ObtenerDatosCliente();
            if (response.Success)
            {
                PerfilResponse = response.Data;

                var publicidadResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.Publicidad);
                if (publicidadResponse.Success)
                {
                    // The request and the six lists are created only when both calls succeed, and
                    // the preference response, not the profile response, is returned in that case.
                    PerfilRequest = new PerfilRequest(PerfilResponse.Nombre, PerfilResponse.Apellido, PerfilResponse.NIF,
                        PerfilResponse.Email, PerfilResponse.FechaNacimiento, PerfilResponse.Telefono, PerfilResponse.CodigoPostal,
                        PerfilResponse.Pais, PerfilResponse.Provincia, PerfilResponse.Ciudad, publicidadResponse.Data);
                    Ciudades = new List<int>();
                    Provincias = new List<int>();
                    Paises = new List<int>();
                    NombresCiudades = new ObservableCollection<String>();
                    NombresProvincias = new ObservableCollection<String>();
                    NombresPaises = new ObservableCollection<String>();
                }

                return new ViewModelMessage(publicidadResponse);
            }
            else
                return new ViewModelMessage(response);
        }

        public async Task<ViewModelMessage> InicializarListas()
        {
            var response = await ApiServices.ObtenerPaises();
            if (response.Success)
            {
                // Sorted by name before filling, so both lists share the same alphabetical order.
                foreach (var s in response.Data.OrderBy(x => x.Nombre).ToList())
                {
                    Paises.Add(s.Id);
                    NombresPaises.Add(s.Nombre);
                }

                // Maps the stored country id to its index; for example ids sorted as [34, 1, 7]
                // and a stored id of 7 give Pais = 2, while an id not in the list gives -1 and
                // leaves the request unchanged.
                if (PerfilRequest.Pais > -1)
                    Pais = Paises.IndexOf(PerfilRequest.Pais);
            }

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Both lists and the selection are cleared before the request, so a failed call leaves
        /// them empty rather than holding another country's provinces.
        /// </summary>
        protected async Task<ViewModelMessage> ObtenerProvincias()
        {
            Provincias.Clear();
            NombresProvincias.Clear();
            _provincia = -1;
            var response = await ApiServices.ObtenerProvincias(PerfilRequest.Pais);
            if (response.Success)
            {
                foreach (var s in response.Data.OrderBy(x => x.Nombre).ToList())
                {
                    Provincias.Add(s.Id);
                    NombresProvincias.Add(s.Nombre);
                }

                // A stored province missing from the new list is reset to 0, so an id from another
                // country is not kept; for example a stored 12 absent from [3, 8] gives _provincia
                // = -1 and Provincia = 0.
                if (PerfilRequest.Provincia > 0)
                {
                    if(Provincias.Contains(PerfilRequest.Provincia))
                        _provincia = Provincias.IndexOf(PerfilRequest.Provincia);
                    else
                    {
                        _provincia = -1;
                        PerfilRequest.Provincia = 0;
                    }
                }
                else
                    _provincia = -1;
            }
            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Mirrors ObtenerProvincias for cities, clearing first and filtering by both the current
        /// country and province, so PerfilRequest.Provincia must already be set.
        /// </summary>
        protected async Task<ViewModelMessage> ObtenerCiudades()
        {
            Ciudades.Clear();
            NombresCiudades.Clear();
            _ciudad = -1;
            var response = await ApiServices.ObtenerCiudades(PerfilRequest.Pais, PerfilRequest.Provincia);
            if (response.Success)
            {
                foreach (var s in response.Data.OrderBy(x => x.Nombre).ToList())
                {
                    Ciudades.Add(s.Id);
                    NombresCiudades.Add(s.Nombre);
                }

                // A stored city not present in the new list is reset to 0 and left unselected.
                if (PerfilRequest.Ciudad > 0)
                {
                    if(Ciudades.Contains(PerfilRequest.Ciudad))
                        _ciudad = Ciudades.IndexOf(PerfilRequest.Ciudad);
                    else
                    {
                        _ciudad = -1;
                        PerfilRequest.Ciudad = 0;
                    }
                }
                else
                    _ciudad = -1;
            }
            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Stops a second reload from starting while one is still awaiting the server.
        /// </summary>
        private bool updating = false;

        /// <summary>
        /// Reloads provinces and cities for the current country, or clears both when no country id
        /// above 0 is set.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarListas()
        {
            var response = ViewModelMessage.SuccessMessage();
            if (!updating)
            {
                updating = true;
                if (PerfilRequest.Pais > 0)
                    response = await ActualizarProvincias();
                else
                {
                    Provincias.Clear();
                    Provincia = -1;
                    NombresProvincias.Clear();
                    Ciudad = -1;
                    Ciudades.Clear();
                    NombresCiudades.Clear();
                }
                updating = false;
            }
            // Reassigning the indexes through their setters raises change notifications for values
            // that ObtenerProvincias and ObtenerCiudades set only on the backing fields, and
            // writes the selected ids back into the request; this runs even when a reload was
            // skipped.
            Pais = _pais;
            Provincia = _provincia;
            Ciudad = _ciudad;
            return response;
        }

        /// <summary>
        /// Cities are requested only after provinces load successfully, because they depend on the
        /// province that ObtenerProvincias may have just reset.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarProvincias()
        {
            var response = ViewModelMessage.SuccessMessage();
            if (PerfilRequest.Pais > 0)
            {
                response = await ObtenerProvincias();
                if (response.Success)
                    response = await ActualizarCiudades();
            }
            else
            {
                Provincias.Clear();
                NombresProvincias.Clear();
                Ciudad = -1;
                Ciudades.Clear();
                NombresCiudades.Clear();
            }
            return response;
        }

        public async Task<ViewModelMessage> ActualizarCiudades()
        {
            var response = ViewModelMessage.SuccessMessage();
            // A province id of 0 means none is selected, so the city list is emptied instead of
            // requested.
            if (PerfilRequest.Provincia > 0)
                response = await ObtenerCiudades();
            else
            {
                Ciudad = -1;
                Ciudades.Clear();
                NombresCiudades.Clear();
            }
            return response;
        }

        public async Task<ViewModelMessage> GuardarDatosCliente()
        {
            // Checks run in order, and the first failure is returned: request validation, then a
            // non-empty confirmation that matches the trimmed email exactly, then terms acceptance
            // only when PrimeraVez is set.
            if (PerfilRequest.IsValid())
            {
                if (!String.IsNullOrEmpty(ConfirmaEmail) && EmailCliente.Equals(ConfirmaEmail.Trim()))
                {
                    if (PrimeraVez)
                    {
                        if (!AceptarTerminos)
                            return ViewModelMessage.ErrorMessage(Language.ERROR_Terminos, ResponseResults.FIELD_INCORRECT);
                        else
                            return new ViewModelMessage(await ApiServices.ActualizarPerfilCliente(PerfilRequest));
                    }
                    else
                        return new ViewModelMessage(await ApiServices.ActualizarPerfilCliente(PerfilRequest));
                }
                else
                    return ViewModelMessage.ErrorMessage(Language.ERROR_ConfirmacionMail, ResponseResults.FIELD_INCORRECT);
            }
            else
                return PerfilRequest.GetFirstErrorCode();
        }

        /// <summary>
        /// When true, GuardarDatosCliente refuses to save until AceptarTerminos is set.
        /// </summary>
        public bool PrimeraVez = false;
    }
}
