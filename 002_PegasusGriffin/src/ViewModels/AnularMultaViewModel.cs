/*
 * Pages through fines by sending an offset and a count to ApiServices.ObtenerMultas. PaginaActual
 * counts from 1, and Paginas holds the server's page total; both are kept in step with the list
 * shown. InicializarDatos loads the first page and creates Multas, and PaginaSiguiente and
 * PaginaAnterior then refill that same collection through MostrarPagina. CobrarMulta sends one
 * fine's cancellation with the current local time as the payment date.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Lists the client's parking-meter fines five per page and pays the cancellation of one.
    /// </summary>
    class AnularMultaViewModel : BaseViewModel
    {
        #region Propiedades

        public ObservableCollection<Multa> Multas;

        private const int registrosPorPagina = 5;

        public bool NoData => Multas.Count == 0;

        #endregion

        #region Overrides

        /// <summary>
        /// Multas is created here on success; the other methods assume this ran first.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // Offset 0 and count 5 ask for the first page.
            ApiResponse<MultasResponse> response = await ApiServices.ObtenerMultas(0, registrosPorPagina);

            if (response.Success)
            {
                // MaxPaginas replaces the starting value of 1 before PaginaActual is reset.
                Paginas = response.Data.MaxPaginas;
                Multas = new ObservableCollection<Multa>(response.Data.Multas);
                PaginaActual = 1;
                OnPropertyChanged(nameof(NoData));
            }

            return new ViewModelMessage(response);
        }

        #endregion

        #region Functions

        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            // On the last page nothing is requested, and a success with no data is returned, so
            // the caller sees no error.
            if (PaginaActual < Paginas)
            {
                // The offset is the number of records on the pages already passed: on page 2, 2 *
                // 5 = 10 skips pages 1 and 2 and fetches page 3.
                ApiResponse<MultasResponse> response = await ApiServices.ObtenerMultas(PaginaActual * registrosPorPagina, registrosPorPagina);
                if (response.Success)
                {
                    // The counter moves only after a successful fetch, so a failed request leaves
                    // both the page and the list as they were.
                    PaginaActual++;
                    MostrarPagina(response.Data);
                }
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage(null);
        }

        public async Task<ViewModelMessage> PaginaAnterior()
        {
            if (PaginaActual > 1)
            {
                // With page 3 shown, (3 - 2) * 5 = 5 skips page 1 and fetches page 2.
                ApiResponse<MultasResponse> response = await ApiServices.ObtenerMultas((PaginaActual - 2) * registrosPorPagina, registrosPorPagina);
                if (response.Success)
                {
                    PaginaActual--;
                    MostrarPagina(response.Data);
                }
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage(null);
        }

        /// <summary>
        /// Pays the cancellation now. The server checks that the fine can still be cancelled.
        /// </summary>
        public async Task<ViewModelMessage> CobrarMulta(Multa multa)
        {
            AnularMultaRequest request = new AnularMultaRequest()
            {
                IdMulta = multa.IdMulta,
                FechaPago = DateTime.Now
            };
            return new ViewModelMessage(await ApiServices.AnularMulta(request));
        }

        /// <summary>
        /// The list is refilled in place, because the page bound its ItemsSource to it once.
        /// </summary>
        private void MostrarPagina(MultasResponse pagina)
        {
            // Paginas is refreshed with every page, so a change in the server's total moves the
            // last page that PaginaSiguiente can reach.
            Paginas = pagina.MaxPaginas;
            Multas.Clear();
            foreach (var multa in pagina.Multas)
            {
                Multas.Add(multa);
            }
            // NoData is derived from Multas and raises nothing of its own, so it is notified by
            // hand after the refill.
            OnPropertyChanged(nameof(NoData));
        }

        #endregion

        #region Contadores

        private int _paginaActual = 1;
        private int _paginas = 1;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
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
