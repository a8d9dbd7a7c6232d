using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// The client's charges in a date range, loaded Registers at a time as the list scrolls. The
    /// page counts the loaded pages in Pages.
    /// </summary>
    class MisCargasViewModel : BaseViewModel
    {
        #region Propiedades

        public ObservableCollection<Carga> Cargas = new ObservableCollection<Carga>();

        /// <summary>
        /// The last batch loaded by CargarMasCargas, for the page to draw and then clear.
        /// </summary>
        public List<Carga> ToAdd = new List<Carga>();

        public int Pages = 1;

        public int Registers = 20;

        public bool NoData => Cargas.Count == 0;

        private DateTime _fechaMinima;
        private DateTime _fechaMaxima;

        public DateTime FechaMinima
        {
            get { return _fechaMinima; }
            set
            {
                _fechaMinima = value;
                OnPropertyChanged(nameof(FechaMinima));
            }
        }

        public DateTime FechaMaxima
        {
            get { return _fechaMaxima; }
            set
            {
                _fechaMaxima = value;
                OnPropertyChanged(nameof(FechaMaxima));
            }
        }

        public DateTime FechaAnoPasado => DateTime.Now.AddYears(-1);

        #endregion

        #region Overrides

        /// <summary>
        /// Starts with the last 30 days.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            FechaMaxima = DateTime.Today;
            FechaMinima = DateTime.Today.AddDays(-30);
            return await BuscarCargas();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Reloads the first batch for the dates on screen.
        /// </summary>
        public async Task<ViewModelMessage> BuscarCargas()
        {
            ApiResponse<List<Carga>> response = await ApiServices.ObtenerCargas(CrearFiltro(0));

            Cargas.Clear();
            Pages = 1;
            if (response.Success)
            {
                foreach (Carga carga in response.Data)
                {
                    Cargas.Add(carga);
                }
            }
            OnPropertyChanged(nameof(NoData));

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Loads the batch after the Pages already shown into ToAdd and Cargas. The page moves
        /// Pages on.
        /// </summary>
        public async Task<ViewModelMessage> CargarMasCargas()
        {
            ApiResponse<List<Carga>> response = await ApiServices.ObtenerCargas(CrearFiltro(Pages * Registers));

            if (response.Success)
            {
                foreach (Carga carga in response.Data)
                {
                    Cargas.Add(carga);
                    ToAdd.Add(carga);
                }
            }

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// The end date covers the whole of its day.
        /// </summary>
        private FiltroCargasRequest CrearFiltro(int registroActual)
        {
            return new FiltroCargasRequest()
            {
                FechaInicio = FechaMinima.Date,
                FechaFin = FechaMaxima.Date.AddDays(1).AddSeconds(-1),
                Abiertas = false,
                RegistroActual = registroActual,
                Registros = Registers
            };
        }

        #endregion
    }
}
