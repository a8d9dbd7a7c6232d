using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Shows the client's invoices five per page; PaginaActual is 1-based and the server reports
    /// MaxPaginas. An invoice can be sent again by e-mail.
    /// </summary>
    class FacturasViewModel : BaseViewModel
    {
        #region Propiedades

        public ObservableCollection<Factura> Facturas;

        private const int registrosPorPagina = 5;

        public bool NoData => Facturas.Count == 0;

        #endregion

        #region Overrides

        /// <summary>
        /// Facturas is created here on success; the other methods assume this ran first.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            ApiResponse<FacturasResponse> response = await ApiServices.ObtenerFacturas(0, registrosPorPagina);

            if (response.Success)
            {
                MaxPaginas = response.Data.MaxPaginas;
                Facturas = new ObservableCollection<Factura>(response.Data.Facturas);
                PaginaActual = 1;
                OnPropertyChanged(nameof(NoData));
            }

            return new ViewModelMessage(response);
        }

        #endregion

        #region Functions

        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            if (PaginaActual < MaxPaginas)
            {
                // The offset is the number of records on the pages already passed: page 2 asks from
                // record 5.
                ApiResponse<FacturasResponse> response = await ApiServices.ObtenerFacturas(PaginaActual * registrosPorPagina, registrosPorPagina);
                if (response.Success)
                {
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
                ApiResponse<FacturasResponse> response = await ApiServices.ObtenerFacturas((PaginaActual - 2) * registrosPorPagina, registrosPorPagina);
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
        /// Reloads from the first page, e.g. after an invoice was requested.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarTabla()
        {
            ApiResponse<FacturasResponse> response = await ApiServices.ObtenerFacturas(0, registrosPorPagina);
            if (response.Success)
            {
                PaginaActual = 1;
                MostrarPagina(response.Data);
            }
            return new ViewModelMessage(response);
        }

        public async Task<ViewModelMessage> ReenviarFactura(long id)
        {
            return new ViewModelMessage(await ApiServices.ReenviarFactura(id));
        }

        /// <summary>
        /// The list is refilled in place, because the page bound its ItemsSource to it once.
        /// </summary>
        private void MostrarPagina(FacturasResponse pagina)
        {
            MaxPaginas = pagina.MaxPaginas;
            Facturas.Clear();
            foreach (var factura in pagina.Facturas)
            {
                Facturas.Add(factura);
            }
            OnPropertyChanged(nameof(NoData));
        }

        #endregion

        #region Contadores

        private int _paginaActual = 1;
        private int _maxPaginas = 1;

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
    }
}
