/*
 * Lets the user pick a car park and browse its monthly contracts six at a time, replacing the
 * shown list on each page move. InicializarDatos must run first: it loads car parks sorted by
 * Nombre and creates the empty Contratos collection. BuscarContratos then records the chosen park
 * and loads page one. PaginaSiguiente and PaginaAnterior request other pages of that same park by
 * record offset.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.ViewModels
{
    public class TiendaAbonosViewModel : BaseViewModel
    {
        #region Propiedades

        /// <summary>
        /// Stays true until the first successful search, so NoData does not report an empty result
        /// before any search has run.
        /// </summary>
        public bool PrimeraVez = true;

        #region Contratos

        public ObservableCollection<TipoContrato> Contratos; //server
        /// <summary>
        /// Reads Contratos, so it throws until InicializarDatos has created the collection.
        /// </summary>
        public bool NoData { get => Contratos.Count == 0 && !PrimeraVez; }

        #endregion

        #region Aparcamientos

        public ObservableCollection<AparcamientoSimplificado> Aparcamientos; //server

        #endregion

        #endregion

        #region Overrides

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // On success the car park list is sorted by Nombre; on failure Aparcamientos is left
            // null. The response is passed back either way so the caller sees the outcome.
            var apiResponse = await ApiServices.ObtenerAparcamientosSimplificado();

            //initialize data

            Aparcamientos = apiResponse.Success ? new ObservableCollection<AparcamientoSimplificado>(apiResponse.Data.OrderBy(x => x.Nombre).ToList()) : null;
            // A new empty collection replaces any earlier one, which BuscarContratos and NoData
            // depend on.
            Contratos = new ObservableCollection<TipoContrato>();
            PaginaActual = 1;
            MaxPaginas = 1;


            //return
            return new ViewModelMessage(apiResponse);
        }

        #endregion

        #region Contadores

        int _paginaActual = 0;
        int _maxPaginas = 0;
        /// <summary>
        /// Records per request; every offset sent to the server is a multiple of it.
        /// </summary>
        const int RegsByPage = 6;

        public int PaginaActual
        {
            get { return _paginaActual; }
            set
            {
                _paginaActual = value;
                OnPropertyChanged(nameof(PaginaActual));
            }
        }

        public int MaxPaginas
        {
            get { return _maxPaginas; }
            set
            {
                _maxPaginas = value;
                OnPropertyChanged(nameof(MaxPaginas));
            }
        }

        #endregion

        #region Functions

        public async Task<ViewModelMessage> BuscarContratos(int carParkId)
        {
            PaginaActual = 1;
            currentPark = carParkId;
            var response = await ApiServices.ObtenerAbonosMensuales(carParkId, 0, RegsByPage);
            if (response.Success)
            {
                // The server's page count replaces the local one. Contratos is cleared only on
                // success, so a failed search keeps the previous list and PrimeraVez.
                MaxPaginas = response.Data.Paginas;
                Contratos.Clear();
                foreach (var item in response.Data.Contratos)
                {
                    Contratos.Add(item);
                }
                PrimeraVez = false;
                OnPropertyChanged(nameof(NoData));
            }

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// The park used by the paging methods; it is 0 until BuscarContratos runs.
        /// </summary>
        int currentPark = 0;

        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            // Only moves within the server-reported page count. The offset counts the records on
            // the pages already passed: on page 2 it requests from offset 12, then the counter
            // becomes 3.
            if (PaginaActual < MaxPaginas)
            {
                // The list is emptied before the request, so a failed call leaves it empty and the
                // counter unchanged.
                Contratos.Clear();
                var response = await ApiServices.ObtenerAbonosMensuales(currentPark, PaginaActual * RegsByPage, RegsByPage);
                if (response.Success)
                {
                    MaxPaginas = response.Data.Paginas;
                    PaginaActual = PaginaActual + 1;
                    foreach (var item in response.Data.Contratos)
                    {
                        Contratos.Add(item);
                    }
                    OnPropertyChanged(nameof(Contratos));
                }
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage();
        }

        public async Task<ViewModelMessage> PaginaAnterior()
        {
            if (PaginaActual > 1)
            {
                Contratos.Clear();
                // The counter is lowered before the request so the offset matches the target page:
                // going from page 3 to 2 requests from offset 6. It is not raised back if the call
                // fails.
                PaginaActual = PaginaActual - 1;
                var response = await ApiServices.ObtenerAbonosMensuales(currentPark, (PaginaActual - 1) * RegsByPage, RegsByPage);
                if (response.Success)
                {
                    MaxPaginas = response.Data.Paginas;
                    foreach (var item in response.Data.Contratos)
                    {
                        Contratos.Add(item);
                    }
                    OnPropertyChanged(nameof(Contratos));
                }
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage();
        }

        #endregion
    }
}
