/*
 * Backs the registration form. Most bound properties read and write straight into a
 * RegistroRequest created by InicializarDatos, which must run first. The country, province and
 * city pickers bind to indexes: each level keeps a list of ids and a parallel list of names, both
 * sorted by name, and each index setter copies the id at that position into the request.
 * ActualizarListas cascades through ActualizarProvincias and ActualizarCiudades, reloading each
 * level from the chosen ids and keeping a previous choice when it is still listed.
 * RegistrarCliente checks the request, the confirmations and the terms before sending.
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

namespace Pegasus.Griffin.ViewModels
{
    class RegistroViewModel : BaseViewModel
    {
        /// <summary>
        /// Created in InicializarDatos; every property below reads or writes it, so none may be
        /// used earlier.
        /// </summary>
        private RegistroRequest RegistroRequest;
        private string _confirmaContrasena;
        private string _confirmaEmail;
        private bool _aceptarTerminos;
        /// <summary>
        /// Picker names. Position i matches position i of the id list for the same level, declared
        /// below.
        /// </summary>
        public ObservableCollection<string> NombresCiudades;
        public ObservableCollection<string> NombresProvincias;
        public ObservableCollection<string> NombresPaises;
        /// <summary>
        /// Ids in the order shown by the pickers; an index property turns a picker position into
        /// one of these ids.
        /// </summary>
        private List<int> Ciudades, Provincias, Paises;


        public string ContrasenaCliente
        {
            get
            {
                return RegistroRequest.Contrasena;
            }
            set
            {
                RegistroRequest.Contrasena = value;
                OnPropertyChanged("ContrasenaCliente");
            }
        }

        public string ConfirmaContrasena
        {
            get
            {
                return _confirmaContrasena;
            }
            set
            {
                _confirmaContrasena = value;
                OnPropertyChanged("ConfirmaContrasena");
            }
        }

        public string NombreCliente
        {
            get
            {
                return RegistroRequest.Nombre;
            }
            set
            {
                RegistroRequest.Nombre = value;
                OnPropertyChanged("NombreCliente");
            }
        }

        public string ApellidoCliente
        {
            get
            {
                return RegistroRequest.Apellido;
            }
            set
            {
                RegistroRequest.Apellido = value;
                OnPropertyChanged("ApellidoCliente");
            }
        }

        public string NIFCliente
        {
            get
            {
                return RegistroRequest.NIF;
            }
            set
            {
                RegistroRequest.NIF = value;
                OnPropertyChanged("NIFCliente");
            }
        }

        public DateTime FechaNacimiento
        {
            get
            {
                return RegistroRequest.FechaNacimiento;
            }
            set
            {
                RegistroRequest.FechaNacimiento = value;
                OnPropertyChanged("FechaNacimiento");
            }
        }

        /// <summary>
        /// Latest allowed birth date, 18 years before the current local time, recomputed on every
        /// read.
        /// </summary>
        public DateTime FechaMaxima
        {
            get
            {
                return DateTime.Now.AddYears(-18);
            }
        }

        public string EmailCliente
        {
            get
            {
                return RegistroRequest.Email;
            }
            set
            {
                // The e-mail is trimmed on set, and RegistrarCliente trims the confirmation to
                // match; the value must not be null.
                RegistroRequest.Email = value.Trim();
                OnPropertyChanged("EmailCliente");
            }
        }

        public string TelefonoCliente
        {
            get
            {
                return RegistroRequest.Telefono;
            }
            set
            {
                RegistroRequest.Telefono = value;
                OnPropertyChanged("TelefonoCliente");
            }
        }

        public string ConfirmaEmail
        {
            get
            {
                return _confirmaEmail;
            }
            set
            {
                _confirmaEmail = value;
                OnPropertyChanged("ConfirmaEmail");
            }
        }

        public bool AceptarTerminos
        {
            get
            {
                return _aceptarTerminos;
            }
            set
            {
                _aceptarTerminos = value;
                OnPropertyChanged("AceptarTerminos");
            }
        }

        public bool AceptarPublicidad
        {
            get
            {
                return RegistroRequest.Publicidad;
            }
            set
            {
                RegistroRequest.Publicidad = value;
                OnPropertyChanged("AceptarPublicidad");
            }
        }

        public string CodigoPostal
        {
            get
            {
                return RegistroRequest.CodigoPostal;
            }
            set
            {
                RegistroRequest.CodigoPostal = value;
                OnPropertyChanged("CodigoPostal");
            }
        }

        public ObservableCollection<EntidadAsociada> EntidadesAsociadas { get; set; }
        /// <summary>
        /// -1 means no city is chosen; otherwise it is a position in Ciudades and NombresCiudades.
        /// </summary>
        private int _ciudad = -1;

        public int Ciudad
        {
            get
            {
                return _ciudad;
            }
            set
            {
                _ciudad = value;
                // A negative index leaves the request's city id as it was; a non-negative one must
                // be within the range of Ciudades.
                if (value >= 0)
                {
                    RegistroRequest.Ciudad = Ciudades[value];
                }
                OnPropertyChanged("Ciudad");
            }
        }

        private int _provincia = -1;

        public int Provincia
        {
            get
            {
                return _provincia;
            }
            set
            {
                // Same mapping as Ciudad, from a position in Provincias to the province id.
                if (value >= 0)
                {
                    RegistroRequest.Provincia = Provincias[value];
                }

                _provincia = value;
                OnPropertyChanged("Provincia");
            }
        }
        private int _pais = -1;

        public int Pais
        {
            get
            {
                return _pais;
            }
            set
            {
                // Same mapping for countries, from a position in Paises to the country id.
                if (value >= 0)
                {
                    RegistroRequest.Pais = Paises[value];
                }
                _pais = value;
                OnPropertyChanged("Pais");
            }
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // On failure this returns before the request and lists are created.
            var response = await ApiServices.ComprobarVersion();
            if (!response.Success)
            {
                return ViewModelMessage.ErrorMessage(response.ResultMessage, response.ResultEnum);
            }
            if (!Utils.VersionCorrecta(response.Data))
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_Version, ResponseResults.VERSION_UNUPDATED);
            }

            RegistroRequest = new RegistroRequest();
            Ciudades = new List<int>();
            Provincias = new List<int>();
            Paises = new List<int>();
            NombresCiudades = new ObservableCollection<string>();
            NombresProvincias = new ObservableCollection<string>();
            NombresPaises = new ObservableCollection<string>();

            // Only countries are loaded here; provinces and cities wait for ActualizarListas.
            var paisesAsync = await ApiServices.ObtenerPaises();
            if (paisesAsync.Success)
            {
                // Sorting before filling both lists keeps ids and names at matching positions.
                var paises = paisesAsync.Data.OrderBy(x => x.Nombre).ToList();
                foreach (var pais in paises)
                {
                    Paises.Add(pais.Id);
                    NombresPaises.Add(pais.Nombre);
                }
            }

            return new ViewModelMessage(paisesAsync);
        }

        protected async Task<ViewModelMessage> ObtenerProvincias()
        {
            // Both lists are emptied before the request, so a failed call leaves them empty and
            // the selection untouched.
            Provincias.Clear();
            NombresProvincias.Clear();
            
            // Uses the country id last written by the Pais setter.
            var provinciasAsync = await ApiServices.ObtenerProvincias(RegistroRequest.Pais);
            if (provinciasAsync.Success)
            {
                var provincias = provinciasAsync.Data.OrderBy(x => x.Nombre).ToList();
                foreach (var provincia in provincias)
                {
                    Provincias.Add(provincia.Id);
                    NombresProvincias.Add(provincia.Nombre);
                }
                // A previous province id is kept when the new list still has it: if id 7 is now
                // third, Provincia becomes 2 and writes 7 back. Otherwise the index goes to -1 and
                // the id to 0, which the other methods treat as no choice.
                if (RegistroRequest.Provincia > 0)
                {
                    if (Provincias.Contains(RegistroRequest.Provincia))
                    {
                        Provincia = Provincias.IndexOf(RegistroRequest.Provincia);
                    }
                    else
                    {
                        Provincia = -1;
                        RegistroRequest.Provincia = 0;
                    }
                }
                else
                {
                    Provincia = -1;
                }
            }

            return new ViewModelMessage(provinciasAsync);
        }

        protected async Task<ViewModelMessage> ObtenerCiudades()
        {
            Ciudades.Clear();
            NombresCiudades.Clear();
            // Needs both the country id and the province id already set in the request.
            var ciudadesAsync = await ApiServices.ObtenerCiudades(RegistroRequest.Pais, RegistroRequest.Provincia);
            if (ciudadesAsync.Success)
            {
                var ciudades = ciudadesAsync.Data.OrderBy(x => x.Nombre).ToList();
                foreach (var ciudad in ciudades)
                {
                    Ciudades.Add(ciudad.Id);
                    NombresCiudades.Add(ciudad.Nombre);
                }
                // Same keep-or-reset rule as for provinces, applied to the city id.
                if (RegistroRequest.Ciudad > 0)
                {
                    if (Ciudades.Contains(RegistroRequest.Ciudad))
                    {
                        Ciudad = Ciudades.IndexOf(RegistroRequest.Ciudad);
                    }
                    else
                    {
                        Ciudad = -1;
                        RegistroRequest.Ciudad = 0;
                    }
                }
                else
                {
                    // With no city id set, the picker shows no selection.
                    Ciudad = -1;
                }
            }

            return new ViewModelMessage(ciudadesAsync);
        }

        /// <summary>
        /// Entry point after a country change. Without a country id above 0, both lower levels are
        /// emptied and their indexes set to -1, while the ids stored in the request are left as
        /// they were.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarListas()
        {
            if (RegistroRequest.Pais > 0)
            {
                return await ActualizarProvincias();
            }
            else
            {
                Provincias.Clear();
                Provincia = -1;
                NombresProvincias.Clear();
                Ciudad = -1;
                Ciudades.Clear();
                NombresCiudades.Clear();
                return ViewModelMessage.SuccessMessage();
            }
        }

        public async Task<ViewModelMessage> ActualizarProvincias()
        {
            if (RegistroRequest.Pais > 0)
            {
                // Cities are reloaded only after provinces load; a failed province load is
                // returned without touching the cities.
                var result = await ObtenerProvincias();
                if (result.Success)
                {
                    return await ActualizarCiudades();
                }
                else
                {
                    return result;
                }
            }
            else
            {
                // No country: the province and city lists are emptied.
                Provincias.Clear();
                NombresProvincias.Clear();
                Ciudad = -1;
                Ciudades.Clear();
                NombresCiudades.Clear();
                return ViewModelMessage.SuccessMessage();
            }
        }

        public async Task<ViewModelMessage> ActualizarCiudades()
        {
            // Cities are only requested once a province id above 0 is set.
            if (RegistroRequest.Provincia > 0)
            {
                return await ObtenerCiudades();
            }
            else
            {
                Ciudades.Clear();
                NombresCiudades.Clear();
                return ViewModelMessage.SuccessMessage();
            }
        }

        /// <summary>
        /// Runs the checks in order: request rules, non-empty confirmations, matching
        /// confirmations, accepted terms. Only then is the server called.
        /// </summary>
        public async Task<ViewModelMessage> RegistrarCliente()
        {
            // When the request passes its own checks but a confirmation is empty, the result still
            // comes from the request's first error code at the end.
            if (RegistroRequest.IsValid() && !string.IsNullOrEmpty(ConfirmaEmail) && !string.IsNullOrEmpty(ConfirmaContrasena))
            {
                // Both comparisons are case-sensitive ordinal checks. The e-mail confirmation is
                // trimmed before comparing, as the e-mail is; the password is compared as typed.
                if (EmailCliente.Equals(ConfirmaEmail.Trim()) && ContrasenaCliente.Equals(ConfirmaContrasena))
                {
                    // The terms are checked only after both confirmations match.
                    if (AceptarTerminos)
                    {
                        // The whole request goes to the server, including Publicidad and the
                        // chosen location ids; the confirmations and the terms flag are not part
                        // of it.
                        var registroResponse = await ApiServices.RegistrarCliente(RegistroRequest);
                        return new ViewModelMessage(registroResponse);
                    }
                    else
                    {
                        return ViewModelMessage.ErrorMessage(Language.ERROR_Terminos, ResponseResults.MUST_ACCEPT_TERMS);
                    }
                }
                else
                {
                    // The e-mail mismatch is reported first, so when both confirmations differ
                    // only the e-mail error is returned.
                    if (EmailCliente.Equals(ConfirmaEmail.Trim()))
                    {
                        return ViewModelMessage.ErrorMessage(Language.ERROR_ConfirmacionContra, ResponseResults.FIELD_INCORRECT);
                    }
                    else
                    {
                        return ViewModelMessage.ErrorMessage(Language.ERROR_ConfirmacionMail, ResponseResults.FIELD_INCORRECT);
                    }
                }
            }

            // Returns the first error the request finds in its own fields.
            return RegistroRequest.GetFirstErrorCode();
        }
    }
}
