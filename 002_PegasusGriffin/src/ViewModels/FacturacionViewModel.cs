/*
 * Edits a customer's billing profile: it loads the saved data into a PerfilFacturacionRequest that
 * the bound properties read and write directly, then fills country, province and city pickers from
 * the API. Each picker is a pair of parallel lists, with names for display and ids at the same
 * index, and the int selection properties hold a picker index, not an id. The required order is
 * InicializarDatos, then InicializarListas, then ActualizarListas. ActualizarListas reloads
 * provinces and then cities for the chosen country and province, keeping saved choices that still
 * exist in the new lists. GuardarDatosFacturacion validates the request locally and sends it only
 * if it passes.
 */
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pegasus.Griffin.ViewModels
{
    class FacturacionViewModel : BaseViewModel
    {
        /// <summary>
        /// The server's copy of the billing data, used only to seed FacturacionRequest.
        /// </summary>
        private FacturacionResponse FacturacionResponse;

        /// <summary>
        /// The form buffer: every text property below reads from and writes straight to it, and it
        /// is the object sent on save.
        /// </summary>
        public PerfilFacturacionRequest FacturacionRequest;

        public ObservableCollection<string> NombresCiudades;
        public ObservableCollection<string> NombresProvincias;
        public ObservableCollection<string> NombresPaises;

        /// <summary>
        /// Ids in the same order as the matching Nombres collection, so a picker index i maps to
        /// the id Ciudades[i], Provincias[i] or Paises[i].
        /// </summary>
        private List<int> Ciudades;
        private List<int> Provincias;
        private List<int> Paises;

        public string NombreFacturacion
        {
            get
            {
                return FacturacionRequest.NombreFacturacion;
            }
            set
            {
                FacturacionRequest.NombreFacturacion = value;
                OnPropertyChanged(nameof(NombreFacturacion));
            }
        }

        public string NIFFacturacion
        {
            get
            {
                return FacturacionRequest.NIFFacturacion;
            }
            set
            {
                FacturacionRequest.NIFFacturacion = value;
                OnPropertyChanged(nameof(NIFFacturacion));
            }
        }

        public string DireccionFacturacion
        {
            get
            {
                return FacturacionRequest.Direccion;
            }
            set
            {
                FacturacionRequest.Direccion = value;
                OnPropertyChanged(nameof(DireccionFacturacion));
            }
        }

        public string TradeRegisterNumber
        {
            get
            {
                return FacturacionRequest.TradeRegisterNumber;
            }
            set
            {
                FacturacionRequest.TradeRegisterNumber = value;
                OnPropertyChanged(nameof(TradeRegisterNumber));
            }
        }

        public string CpFacturacion
        {
            get
            {
                return FacturacionRequest.Cp;
            }
            set
            {
                FacturacionRequest.Cp = value;
                OnPropertyChanged(nameof(CpFacturacion));
            }
        }

        /// <summary>
        /// -1 means no city is selected in the picker.
        /// </summary>
        private int _ciudadFacturacion = -1;

        public int CiudadFacturacion
        {
            get
            {
                return _ciudadFacturacion;
            }
            set
            {
                // A negative index only clears the selection and leaves the request's city id
                // unchanged. A non-negative index must be within Ciudades, or the list indexer
                // throws.
                if (value >=0)
                {
                    FacturacionRequest.Ciudad = Ciudades[value];
                }
                _ciudadFacturacion = value;
                OnPropertyChanged(nameof(CiudadFacturacion));

            }
        }

        private int _provinciaFacturacion = -1;

        public int ProvinciaFacturacion
        {
            get
            {
                return _provinciaFacturacion;
            }
            set
            {
                _provinciaFacturacion = value;
                if (value >= 0)
                {
                    FacturacionRequest.Provincia = Provincias[value];
                }
                OnPropertyChanged(nameof(ProvinciaFacturacion));
            }
        }

        private int _paisFacturacion = -1;

        public int PaisFacturacion
        {
            get
            {
                return _paisFacturacion;
            }
            set
            {
                _paisFacturacion = value;
                if (value >= 0)
                {
                    FacturacionRequest.Pais = Paises[value];
                }
                OnPropertyChanged(nameof(PaisFacturacion));
            }
        }

        /// <summary>
        /// The trade register field is shown only when the app's current country is Romania.
        /// </summary>
        public bool ShowTradingNumber
        {
            get
            {
                return ModGlobal.PaisActual == Constantes.Romania;
            }
        }

        /// <summary>
        /// Creates the empty picker lists, which the other methods add to and clear. Without a
        /// successful response FacturacionRequest is not created, and the returned message carries
        /// that outcome.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            Ciudades = new List<int>();
            Provincias = new List<int>();
            Paises = new List<int>();

            NombresCiudades = new ObservableCollection<string>();
            NombresProvincias = new ObservableCollection<string>();
            NombresPaises = new ObservableCollection<string>();

            ApiResponse<FacturacionResponse> response = await ApiServices.ObtenerDatosFacturacion();
            if (response.Success)
            {
                FacturacionResponse = response.Data;

                FacturacionRequest = new PerfilFacturacionRequest(FacturacionResponse.Nombre, FacturacionResponse.NIF, FacturacionResponse.Direccion, FacturacionResponse.Cp, FacturacionResponse.Ciudad, FacturacionResponse.Provincia, FacturacionResponse.Pais);
                FacturacionRequest.TradeRegisterNumber = FacturacionResponse.TradeRegisterNumber;
            }

            return new ViewModelMessage(response);

        }

        /// <summary>
        /// Countries are sorted by name, with ids and names added at the same index. IndexOf
        /// returns -1 when the saved country is not in the list, which leaves the picker with no
        /// selection.
        /// </summary>
        public async Task<ViewModelMessage> InicializarListas()
        {
            var response = await ApiServices.ObtenerPaises();
            if (response.Success)
            {
                foreach (PaisResponse pais in response.Data.OrderBy(x=>x.Nombre).ToList())
                {
                    Paises.Add(pais.Id);
                    NombresPaises.Add(pais.Nombre);
                }

                if(FacturacionRequest.Pais > -1)
                {
                    PaisFacturacion = Paises.IndexOf(FacturacionRequest.Pais);
                }
            }

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Sets the backing field rather than the property, so no change notification is raised
        /// here; ActualizarListas re-assigns the selections afterwards to notify the view.
        /// </summary>
        protected async Task<ViewModelMessage> ObtenerProvincias()
        {
            Provincias.Clear();
            NombresProvincias.Clear();
            _provinciaFacturacion = -1;

            ApiResponse<List<ProvinciaResponse>> response = await ApiServices.ObtenerProvincias(FacturacionRequest.Pais);
            if (response.Success)
            {
                foreach (ProvinciaResponse provincia in response.Data.OrderBy(x => x.Nombre).ToList())
                {
                    Provincias.Add(provincia.Id);
                    NombresProvincias.Add(provincia.Nombre);
                }

                // A saved province that is absent from the new country's list is reset to 0, so
                // that ActualizarCiudades skips loading cities for it.
                if (FacturacionRequest.Provincia > 0)
                {
                    if (Provincias.Contains(FacturacionRequest.Provincia))
                    {
                        _provinciaFacturacion = Provincias.IndexOf(FacturacionRequest.Provincia);
                    }
                    else
                    {
                        _provinciaFacturacion = -1;
                        FacturacionRequest.Provincia = 0;
                    }
                }
                else
                {
                    _provinciaFacturacion = -1;
                }
            }

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Works like ObtenerProvincias for cities, filtered by both the current country and
        /// province, and it also sets the backing field without a notification.
        /// </summary>
        protected async Task<ViewModelMessage> ObtenerCiudades()
        {
            Ciudades.Clear();
            NombresCiudades.Clear();
            _ciudadFacturacion = -1;

            ApiResponse<List<CiudadResponse>> response = await ApiServices.ObtenerCiudades(FacturacionRequest.Pais, FacturacionRequest.Provincia);
            if (response.Success)
            {
                foreach (CiudadResponse ciudad in response.Data.OrderBy(x => x.Nombre).ToList())
                {
                    Ciudades.Add(ciudad.Id);
                    NombresCiudades.Add(ciudad.Nombre);
                }

                if (FacturacionRequest.Ciudad > 0)
                {
                    if (Ciudades.Contains(FacturacionRequest.Ciudad))
                    {
                        _ciudadFacturacion = Ciudades.IndexOf(FacturacionRequest.Ciudad);
                    }
                    else
                    {
                        _ciudadFacturacion = -1;
                        FacturacionRequest.Ciudad = 0;
                    }
                }
                else
                {
                    _ciudadFacturacion = -1;
                }

            }

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Set while ActualizarListas runs, so a reload started again before it finishes skips the
        /// fetch and only re-applies the selections.
        /// </summary>
        private bool updating = false;

        /// <summary>
        /// With a country chosen, this reloads provinces and then cities. Otherwise it clears both
        /// levels and their selections.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarListas()
        {
            ViewModelMessage message = ViewModelMessage.SuccessMessage(null);
            if (!updating)
            {
                updating = true;
                if (FacturacionRequest.Pais > 0)
                {
                    message = await ActualizarProvincias();
                }
                else
                {
                    Provincias.Clear();
                    ProvinciaFacturacion = -1;
                    NombresProvincias.Clear();
                    CiudadFacturacion = -1;
                    Ciudades.Clear();
                    NombresCiudades.Clear();
                }

                updating = false;
            }

            // Re-assigning each selection raises its change notification after the fields were set
            // silently. For a non-negative index the setter also writes the matching id back into
            // FacturacionRequest.
            PaisFacturacion = _paisFacturacion;
            ProvinciaFacturacion = _provinciaFacturacion;
            CiudadFacturacion = _ciudadFacturacion;

            return message;
        }

        /// <summary>
        /// Cities are loaded only if the provinces loaded successfully, so a province failure is
        /// the message returned.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarProvincias()
        {
            var message = ViewModelMessage.SuccessMessage(null);
            if (FacturacionRequest.Pais > 0)
            {
                message = await ObtenerProvincias();
                if (message.Success)
                {
                    message = await ActualizarCiudades();
                }
            }
            else
            {
                Provincias.Clear();
                NombresProvincias.Clear();
                CiudadFacturacion = -1;
                Ciudades.Clear();
                NombresCiudades.Clear();
            }

            return message;
        }

        /// <summary>
        /// With no province chosen (id 0 or less), the city picker is cleared instead of queried.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarCiudades()
        {
            var message = ViewModelMessage.SuccessMessage(null);
            if (FacturacionRequest.Provincia > 0)
            {
                message = await ObtenerCiudades();
            }
            else
            {
                CiudadFacturacion = -1;
                Ciudades.Clear();
                NombresCiudades.Clear();
            }
            
            return message;
        }

        /// <summary>
        /// An invalid request is never sent; the first validation error is returned as the message.
        /// </summary>
        public async Task<ViewModelMessage> GuardarDatosFacturacion()
        {
            if (FacturacionRequest.IsValid())
            {
                var response = await ApiServices.ActualizarFacturacionCliente(FacturacionRequest);
                return new ViewModelMessage(response);
            }
            else
            {
                return FacturacionRequest.GetFirstErrorCode();
            }
        }

    }
}
