using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Starts a charge: a plate parked in a car park, one of that car park's chargers (picked from
    /// the list or read from its QR code) and the accepted terms.
    /// </summary>
    class NuevaCargaViewModel : BaseViewModel
    {
        #region Propiedades

        public List<MatriculaEnParking> Matriculas = new List<MatriculaEnParking>();

        public ObservableCollection<Dispositivo> Dispositivos = new ObservableCollection<Dispositivo>();

        public bool NoData => Dispositivos.Count == 0;

        private Dispositivo _seleccionado;

        /// <summary>
        /// The chosen charger is marked in the list; its row is replaced so the list redraws it.
        /// </summary>
        public Dispositivo Seleccionado
        {
            get { return _seleccionado; }
            set
            {
                if (_seleccionado != null)
                {
                    _seleccionado.Seleccionado = false;
                    Redibujar(_seleccionado);
                }
                _seleccionado = value;
                if (_seleccionado != null)
                {
                    _seleccionado.Seleccionado = true;
                    Redibujar(_seleccionado);
                }
                OnPropertyChanged(nameof(Seleccionado));
                OnPropertyChanged(nameof(PuedeIniciar));
            }
        }

        private bool _aceptarTerminos;

        public bool AceptarTerminos
        {
            get { return _aceptarTerminos; }
            set
            {
                _aceptarTerminos = value;
                OnPropertyChanged(nameof(AceptarTerminos));
                OnPropertyChanged(nameof(DebeAceptarTerminos));
                OnPropertyChanged(nameof(PuedeIniciar));
            }
        }

        /// <summary>
        /// The terms box shows until the terms are accepted.
        /// </summary>
        public bool DebeAceptarTerminos => !AceptarTerminos;

        public bool PuedeIniciar => AceptarTerminos && Seleccionado != null;

        private string _tarifaString = "";

        public string TarifaString
        {
            get { return _tarifaString; }
            set
            {
                _tarifaString = value;
                OnPropertyChanged(nameof(TarifaString));
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The page preselects the first plate without asking for its chargers, so they load here.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            ApiResponse<List<MatriculaEnParking>> response = await ApiServices.ObtenerMatriculasEnParking();

            if (!response.Success)
                return new ViewModelMessage(response);

            Matriculas = response.Data;
            if (Matriculas.Count == 0)
                return ViewModelMessage.ErrorMessage(Language.NuevaCarga_Info, ResponseResults.NO_PLATES_IN_PARK);

            return await CargarDispositivos(Matriculas[0].IdParking);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Loads the chargers and the charging rate of a car park; the chosen charger is dropped.
        /// </summary>
        public async Task<ViewModelMessage> CargarDispositivos(int idParking)
        {
            Seleccionado = null;
            Dispositivos.Clear();
            OnPropertyChanged(nameof(NoData));

            ApiResponse<List<Dispositivo>> response = await ApiServices.ObtenerDispositivos(idParking);
            if (!response.Success)
                return new ViewModelMessage(response);

            foreach (Dispositivo dispositivo in response.Data)
            {
                Dispositivos.Add(dispositivo);
            }
            OnPropertyChanged(nameof(NoData));

            ApiResponse<TarifaCargadoresResponse> tarifa = await ApiServices.ObtenerTarifaCargadores(idParking);
            if (tarifa.Success && tarifa.Data != null)
            {
                TarifaString = $"{ModGlobal.PaisActual.FormatearImporte(tarifa.Data.ImporteConImpuesto)} {Language.NuevaCarga_TarifaImpuesto} {tarifa.Data.NombreImpuesto}";
            }
            return new ViewModelMessage(tarifa);
        }

        /// <summary>
        /// Looks up the charger whose QR code was read and selects it; the page then checks that it
        /// is free.
        /// </summary>
        public async Task<ViewModelMessage> CargarDispositivo(int idParking, string nombre)
        {
            ApiResponse<Dispositivo> response = await ApiServices.ObtenerDispositivo(idParking, nombre);

            if (response.Success)
                Seleccionado = response.Data;

            return new ViewModelMessage(response);
        }

        public async Task<ViewModelMessage> IniciarCarga(long idMatricula)
        {
            if (!AceptarTerminos)
                return ViewModelMessage.ErrorMessage(Language.ERROR_Terminos, ResponseResults.MUST_ACCEPT_TERMS);

            CrearCargaRequest request = new CrearCargaRequest()
            {
                IdDispositivo = Seleccionado?.IdDispositivo ?? 0,
                MatriculaId = idMatricula
            };

            if (!request.IsValid())
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);

            return new ViewModelMessage(await ApiServices.CrearCarga(request));
        }

        private void Redibujar(Dispositivo dispositivo)
        {
            int indice = Dispositivos.IndexOf(dispositivo);
            if (indice >= 0)
                Dispositivos[indice] = dispositivo;
        }

        #endregion
    }
}
