/*
 * Lists the user's transits within a date range, six per page, and can block one transit by id.
 * InicializarDatos loads the first page for the last 30 days. After the dates change,
 * BuscarTransitos reloads from page one or fetches the current page again. PaginaSiguiente and
 * PaginaAnterior replace the list with the neighbouring page for the same range. Each request
 * sends a record offset derived from the 1-based PaginaActual, and each successful response
 * refreshes the page count in Paginas.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;

namespace Pegasus.Griffin.ViewModels
{
    class TransitosViewModel : BaseViewModel
    {
        #region Propiedades

        /// <summary>
        /// Starts as an empty list so NoData works before any load. A plain List raises no change
        /// events, so the methods raise a Transitos notice after refilling it.
        /// </summary>
        public List<Transito> Transitos = new List<Transito>();
        DateTime _fechaMinima;
        DateTime _fechaMaxima;
        const int RegsByPage = 6;

        public bool NoData { get => Transitos.Count == 0; }

        public DateTime FechaMinima
        {
            get { return _fechaMinima; }
            set
            {
                _fechaMinima = value;
                OnPropertyChanged(nameof(FechaMinima));
            }
        }

        /// <summary>
        /// Recomputed on each read as one year before the current moment.
        /// </summary>
        public DateTime FechaAnoPasado
        {
            get => DateTime.Now.AddYears(-1);
        }

        public DateTime FechaMaxima
        {
            get { return _fechaMaxima; }
            set
            {
                // Moved to the last second of the chosen day so transits later that day fall
                // inside the range; FechaMinima is stored as given.
                _fechaMaxima = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);
                OnPropertyChanged(nameof(FechaMaxima));
            }
        }

        #endregion

        #region Overrides

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // The backing fields are written directly, so no change notices are raised and the
            // upper bound keeps the current time rather than the end of the day.
            _fechaMaxima = DateTime.Now;
            _fechaMinima = DateTime.Now.AddDays(-30);

            var response = await ApiServices.ObtenerTransitos(0, _fechaMinima, _fechaMaxima, RegsByPage);

            if (response.Success)
            {
                Paginas = response.Data.MaxPaginas;
                // The list is replaced by the response's list, and no Transitos or NoData notice
                // is raised here.
                Transitos = response.Data.Transitos;
            }

            return new ViewModelMessage(response);
        }

        #endregion

        #region Functions

        /// <summary>
        /// With paginaActual true, the current page is fetched again (page 3 gives offset 12).
        /// Otherwise the request starts at offset 0 and the counter returns to 1 on success. The
        /// list is emptied before the call, so a failure leaves it empty.
        /// </summary>
        public async Task<ViewModelMessage> BuscarTransitos(bool paginaActual = false)
        {
            Transitos.Clear();
            var response = await ApiServices.ObtenerTransitos(paginaActual ? ((PaginaActual - 1) * RegsByPage) : 0, _fechaMinima, _fechaMaxima, RegsByPage);

            if (response.Success)
            {
                Paginas = response.Data.MaxPaginas;
                if (!paginaActual)
                {
                    PaginaActual = 1;
                }
                foreach (var item in response.Data.Transitos)
                {
                    Transitos.Add(item);
                }
                OnPropertyChanged(nameof(Transitos));
                OnPropertyChanged(nameof(NoData));
            }

            return new ViewModelMessage(response);
        }

        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            // The counter rises only after a successful response; from page 2 the request starts
            // at offset 12.
            if (PaginaActual < Paginas)
            {
                Transitos.Clear();
                var response = await ApiServices.ObtenerTransitos(PaginaActual * RegsByPage, _fechaMinima, _fechaMaxima, RegsByPage);
                if (response.Success)
                {
                    Paginas = response.Data.MaxPaginas;
                    PaginaActual = PaginaActual + 1;
                    foreach (var transito in response.Data.Transitos)
                    {
                        Transitos.Add(transito);
                    }
                    OnPropertyChanged(nameof(Transitos));
                }
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage();
        }

        public async Task<ViewModelMessage> PaginaAnterior()
        {
            if (PaginaActual > 1)
            {
                Transitos.Clear();
                // The counter is decremented before the request and restored when it fails.
                PaginaActual = PaginaActual - 1;
                var response = await ApiServices.ObtenerTransitos(((PaginaActual - 1) * RegsByPage), _fechaMinima, _fechaMaxima, RegsByPage);
                if (response.Success)
                {
                    Paginas = response.Data.MaxPaginas;
                    foreach (var transito in response.Data.Transitos)
                    {
                        Transitos.Add(transito);
                    }
                    OnPropertyChanged(nameof(Transitos));
                }
                else
                    PaginaActual = PaginaActual + 1;
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage();
        }

        /// <summary>
        /// Forwards the id and wraps the service response; the shown list is not changed.
        /// </summary>
        public async Task<ViewModelMessage> BloquearTransito(long id)
        {
            var apiResponse = await ApiServices.BloquearTransito(id);
            return new ViewModelMessage(apiResponse);
        }

        #endregion

        #region Contadores

        /// <summary>
        /// 1-based; every request offset is (PaginaActual - 1) * RegsByPage.
        /// </summary>
        int _paginaActual = 1;
        /// <summary>
        /// The server-reported page count; PaginaSiguiente stops once PaginaActual reaches it.
        /// </summary>
        int _paginas = 1;

        public int PaginaActual
        {
            get { return _paginaActual; }
            set
            {
                _paginaActual = value;
                OnPropertyChanged(nameof(PaginaActual));
            }
        }

        public int Paginas
        {
            get { return _paginas; }
            set
            {
                _paginas = value;
                OnPropertyChanged(nameof(Paginas));
            }
        }

        #endregion
    }
}
