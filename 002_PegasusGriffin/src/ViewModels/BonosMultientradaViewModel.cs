/*
 * Shows the customer's contracts as a paged list. InicializarDatos and ActualizarTabla load the
 * first page at offset 0, and PaginaSiguiente, run through the LoadMore command, appends the next
 * page. PaginaActual counts the pages already loaded and MaxPaginas comes from each server reply.
 * CanLoadMore is recomputed from the two after every successful load.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pegasus.Griffin.ViewModels
{
    public class BonosMultientradaViewModel : BaseViewModel
    {
        public ObservableCollection<Contrato> Contratos = new ObservableCollection<Contrato>();
        /// <summary>
        /// Page size. The next offset is PaginaActual * 10, so with two pages loaded the request
        /// asks for 10 records from offset 20.
        /// </summary>
        private const int RegsByPage = 10;
        private bool loading;
        private int _paginaActual, _maxPaginas;
        /// <summary>
        /// Computed, so it raises no notification of its own; the load methods raise "NoData" after
        /// changing the list.
        /// </summary>
        public bool NoData { get => Contratos.Count == 0; }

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

        public int MaxPaginas
        {
            get
            {
                return _maxPaginas;
            }
            set
            {
                _maxPaginas = value;
                OnPropertyChanged("MaxPaginas");
            }
        }

        public ICommand LoadMore { get; set; }
        public bool Loading
        {
            get
            {
                return loading;
            }
            set
            {
                loading = value;
                OnPropertyChanged("Loading");
            }
        }
        public bool CanLoadMore { get; set; }

        public BonosMultientradaViewModel() : base()
        {
            // The check reads the field, so a trigger while a page is loading is ignored rather
            // than queued.
            LoadMore = new Command(async () =>
            {
                if (!loading)
                {
                    Loading = true;
                    await PaginaSiguiente();
                    Loading = false;
                }
            }, () => CanLoadMore);
            CanLoadMore = false;
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            Loading = true;
            // On failure the counters and list are left as they were; only NoData and Loading are
            // refreshed.
            var contratos = await ApiServices.ObtenerBonosCliente(0, RegsByPage);
            if (contratos.Success)
            {
                MaxPaginas = contratos.Data.MaxPaginas;
                Contratos = new ObservableCollection<Contrato>(contratos.Data.Contratos);
                PaginaActual = 1;
                CanLoadMore = PaginaActual < MaxPaginas;
            }
            OnPropertyChanged("NoData");
            Loading = false;
			return new ViewModelMessage(contratos);
        }

        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            // When every page is loaded, for example PaginaActual 3 of MaxPaginas 3, it returns
            // success without calling the server.
            if (PaginaActual < MaxPaginas)
            {
                var contratos = await ApiServices.ObtenerBonosCliente(PaginaActual * RegsByPage, RegsByPage);
                if (contratos.Success)
                {
                    MaxPaginas = contratos.Data.MaxPaginas;
                    foreach (var contrato in contratos.Data.Contratos)
                    {
                        Contratos.Add(contrato);
                    }

                    // The counter moves only on success, so after a failed request the next call
                    // asks for the same offset again.
                    PaginaActual++;
                    CanLoadMore = PaginaActual < MaxPaginas;
                }
                OnPropertyChanged("Contratos");
                return new ViewModelMessage(contratos);
            }

            return ViewModelMessage.SuccessMessage();
        }

        public async Task<ViewModelMessage> ActualizarTabla()
        {
            // The list is emptied before the request, so a failed refresh leaves it empty and
            // NoData true.
            Contratos.Clear();
            Loading = true;
            var contratos = await ApiServices.ObtenerBonosCliente(0, RegsByPage);
            if (contratos.Success)
            {
                MaxPaginas = contratos.Data.MaxPaginas;
                foreach (var contrato in contratos.Data.Contratos)
                {
                    Contratos.Add(contrato);
                }
                PaginaActual = 1;
                CanLoadMore = PaginaActual < MaxPaginas;
            }
            OnPropertyChanged("Contratos");
            OnPropertyChanged("NoData");
            Loading = false;
            return new ViewModelMessage(contratos);
        }
    }
}
