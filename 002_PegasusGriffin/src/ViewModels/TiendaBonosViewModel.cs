/*
 * Lets the user pick a car park and scroll through its multi-entry contracts, ten per request,
 * with later pages appended to the same list. InicializarDatos must run before any search.
 * BuscarContratos loads the first page and records the park. The LoadMore command, built in the
 * constructor, fetches the next page through PaginaSiguiente while CanLoadMore shows that pages
 * remain. The Loading flag marks a running request, so LoadMore skips calls that arrive while one
 * is in progress.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.ViewModels
{
    public class TiendaBonosViewModel : BaseViewModel
    {
        #region Propiedades

        /// <summary>
        /// The backing field of Loading; LoadMore reads it directly to skip overlapping requests.
        /// </summary>
        bool loading = false;
        public bool PrimeraVez = true;

        #region Contratos

        public ObservableCollection<TipoContrato> Contratos; //server
        public bool NoData { get => Contratos.Count == 0 && !PrimeraVez; }

        #endregion

        #region Aparcamientos

        public ObservableCollection<AparcamientoSimplificado> Aparcamientos; //server

        #endregion

        #endregion

        #region Overrides

        public TiendaBonosViewModel()
        {
            // The command wraps each fetch in Loading, so a second call made while the first is
            // awaiting does nothing. Its can-execute check reads CanLoadMore each time the command
            // is queried.
            LoadMore = new Command(async () =>
            {
                if (!loading)
                {
                    Loading = true;
                    await PaginaSiguiente();
                    Loading = false;
                }
            }, () => CanLoadMore);
            // No search has run yet, so there is nothing more to load.
            CanLoadMore = false;
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            var apiResponse = await ApiServices.ObtenerAparcamientosSimplificado();

            //initialize data

            Aparcamientos = apiResponse.Success ? new ObservableCollection<AparcamientoSimplificado>(apiResponse.Data.OrderBy(x => x.Nombre).ToList()) : null;
            // Creating Contratos here is what lets BuscarContratos and NoData use it; the car park
            // list is null when its request fails.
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
        const int RegsByPage = 10;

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
            // Loading is also set around this request, so LoadMore stays idle while a new search
            // runs. Loading is cleared whether or not the call succeeds.
            Loading = true;
            var response = await ApiServices.ObtenerBonosMultientrada(carParkId, 0, RegsByPage);
            if (response.Success)
            {
                MaxPaginas = response.Data.Paginas;
                // For example, with 3 server pages CanLoadMore is true after this first page; it
                // turns false when PaginaSiguiente reaches page 3.
                CanLoadMore = PaginaActual < MaxPaginas;
                Contratos.Clear();
                foreach (var item in response.Data.Contratos)
                {
                    Contratos.Add(item);
                }
                PrimeraVez = false;
                OnPropertyChanged(nameof(NoData));
            }
            Loading = false;
            return new ViewModelMessage(response);
        }

        public ICommand LoadMore { get; set; }

        public bool Loading
        {
            get { return loading; }
            set
            {
                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        /// <summary>
        /// A plain auto-property that raises no change notice when it is set.
        /// </summary>
        public bool CanLoadMore { get; set; }

        /// <summary>
        /// The park used by PaginaSiguiente; it is 0 until BuscarContratos runs.
        /// </summary>
        int currentPark = 0;

        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            if (PaginaActual < MaxPaginas)
            {
                // Items are appended, not swapped in. The offset skips the pages already shown, so
                // on page 2 the request starts at record 20.
                var response = await ApiServices.ObtenerBonosMultientrada(currentPark, PaginaActual * RegsByPage, RegsByPage);
                if (response.Success)
                {
                    MaxPaginas = response.Data.Paginas;
                    PaginaActual = PaginaActual + 1;
                    // Recomputed after each page, so the command stops offering more once the last
                    // page is loaded.
                    CanLoadMore = PaginaActual < MaxPaginas;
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
