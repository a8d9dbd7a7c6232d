/*
 * Pages through the user's pay station parking records between two dates, using the same offset
 * scheme as the purchase history. InicializarDatos loads the first page for the last 30 days and
 * creates Transitos. The search and paging methods reuse that collection, so they need
 * initialization to have succeeded. The FechaMaxima setter stretches any date to 23:59:59, while
 * the initial value is set straight to the current time.
 */
using Pegasus.Griffin.Models.ResponseModels;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.RequestModels;

namespace Pegasus.Griffin.ViewModels
{
    public class HistoricoParquimetrosViewModel : BaseViewModel
    {
        public ObservableCollection<TransitoParquimetro> Transitos;
        private DateTime _fechaMinima;
        private DateTime _fechaMaxima;
        private int _paginaActual = 1;
        private int _paginas = 1;
        /// <summary>
        /// Page size, also the step between record offsets.
        /// </summary>
        private const int RegsByPage = 6;

        public bool NoData
        {
            get
            {
                return Transitos.Count == 0;
            }
        }

        public DateTime FechaMinima
        {
            get
            {
                return _fechaMinima;
            }
            set
            {
                _fechaMinima = value;
                OnPropertyChanged("FechaMinima");
            }
        }

        /// <summary>
        /// One year before now, recomputed on every read.
        /// </summary>
        public DateTime FechaAnoPasado
        {
            get {
                return DateTime.Now.AddYears(-1);
            }
        }

        public DateTime FechaMaxima
        {
            get
            {
                return _fechaMaxima;
            }
            set
            {
                // Moves the end to the last second of the chosen day, so the range sent to the
                // server reaches the end of that day.
                _fechaMaxima = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);
                OnPropertyChanged("FechaMaxima");
            }
        }

        public int PaginaActual
        {
            get
            {
                return _paginaActual;
            }

            set
            {
                _paginaActual = value;
                OnPropertyChanged("PaginaActual");
            }
        }

        public int Paginas
        {
            get
            {
                return _paginas;
            }

            set
            {
                _paginas = value;
                OnPropertyChanged("Paginas");
            }
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // The fields are set directly, so no change is raised for the dates, and the end is
            // the current time rather than the end of today.
            _fechaMaxima = DateTime.Now;
            _fechaMinima = DateTime.Now.AddDays(-30);
            ApiResponse<TransitosParquimetrosResponse> respuesta = await ApiServices.ObtenerTransitosParquimetros(0, _fechaMinima, _fechaMaxima, RegsByPage);

            if (respuesta.Success)
            {
                Paginas = respuesta.Data.MaxPaginas;
                Transitos = new ObservableCollection<TransitoParquimetro>(respuesta.Data.Transitos);
            }

            return new ViewModelMessage(respuesta);
        }

        public async Task<ViewModelMessage> BuscarTransitos()
        {
            // The list is emptied first, so a failed search shows no records. On success the page
            // returns to 1 and NoData is refreshed.
            Transitos.Clear();

            ApiResponse<TransitosParquimetrosResponse> respuesta = await ApiServices.ObtenerTransitosParquimetros(0, _fechaMinima, _fechaMaxima, RegsByPage);

            if (respuesta.Success)
            {
                Paginas = respuesta.Data.MaxPaginas;
                PaginaActual = 1;
                foreach (var transito in respuesta.Data.Transitos)
                {
                    Transitos.Add(transito);
                }
                OnPropertyChanged("Transitos");
                OnPropertyChanged("NoData");
            }

            return new ViewModelMessage(respuesta);
        }

        public async Task<ViewModelMessage> PaginaSiguiente()
        {

            if (PaginaActual < Paginas)
            {
                Transitos.Clear();
                // The offset is the current page times 6: from page 2 the request starts at record
                // 12, and the page becomes 3 only on success. On the last page nothing is loaded.
                ApiResponse<TransitosParquimetrosResponse> respuesta = await ApiServices.ObtenerTransitosParquimetros(PaginaActual * RegsByPage, _fechaMinima, _fechaMaxima, RegsByPage);

                if (respuesta.Success)
                {
                    Paginas = respuesta.Data.MaxPaginas;
                    PaginaActual = PaginaActual + 1;
                    foreach (var transito in respuesta.Data.Transitos)
                    {
                        Transitos.Add(transito);
                    }
                    OnPropertyChanged("Transitos");
                }

                return new ViewModelMessage(respuesta);
            }
            else
            {
                return ViewModelMessage.SuccessMessage(null);
            }
        }

        public async Task<ViewModelMessage> PaginaAnterior()
        {

            if (PaginaActual > 1)
            {
                Transitos.Clear();
                // The page is lowered first so the offset is for the target page. Going back from
                // page 3, the page becomes 2 and records start at 6.
                PaginaActual = PaginaActual - 1;
                ApiResponse<TransitosParquimetrosResponse> respuesta = await ApiServices.ObtenerTransitosParquimetros((PaginaActual - 1) * RegsByPage, _fechaMinima, _fechaMaxima, RegsByPage);

                if (respuesta.Success)
                {
                    Paginas = respuesta.Data.MaxPaginas;
                    foreach (var transito in respuesta.Data.Transitos)
                    {
                        Transitos.Add(transito);
                    }
                    OnPropertyChanged("Transitos");
                }

                return new ViewModelMessage(respuesta);
            }
            else
            {
                return ViewModelMessage.SuccessMessage(null);
            }
        }   


    }
}
