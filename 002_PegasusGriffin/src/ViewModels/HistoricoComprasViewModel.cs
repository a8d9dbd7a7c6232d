/*
 * Pages through the user's purchases within a date range and collects selected purchases across
 * pages to request an invoice. Selection lives in ComprasSeleccionadas, keyed by Id and Tipo
 * together, and survives page changes because each newly loaded page is matched against it by
 * MarcarSeleccionados. A new search clears both the page and the selection. Every query sends
 * FechaMaxima plus one day as its end.
 */
using Pegasus.Griffin.Models.RequestModels;
using Pegasus.Griffin.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    class HistoricoComprasViewModel : BaseViewModel
    {
        public ObservableCollection<Compra> Compras;
        public List<Compra> ComprasSeleccionadas;//todas las compras seleccionadas, agrupa todas las paginas
        private DateTime _fechaMinima;
        private DateTime _fechaMaxima;
        private int _paginaActual = 1;
        private int _paginas = 1;
        /// <summary>
        /// Page size sent to the server, also used to turn a page number into a record offset.
        /// </summary>
        private const int RegsByPage = 5;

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

        public DateTime FechaMaxima
        {
            get
            {
                return _fechaMaxima;
            }
            set
            {
                _fechaMaxima = value;
                OnPropertyChanged("FechaMaxima");
            }
        }

        public bool NoData
        {
            get
            {
                // Needs Compras, which exists only after InicializarDatos has succeeded.
                return Compras.Count == 0;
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
            // Defaults to the last 30 days. The fields are set directly, so no change
            // notifications are raised. The collections are created only on success, so the search
            // and paging methods need this to have succeeded.
            _fechaMaxima = DateTime.Now;
            _fechaMinima = DateTime.Now.AddDays(-30);
            ApiResponse<ComprasResponse> respuesta = await ApiServices.ObtenerMovimientosCliente(0, _fechaMinima, _fechaMaxima.AddDays(1), RegsByPage);

            if (respuesta.Success)
            {
                Paginas = respuesta.Data.MaxPaginas;
                Compras = new ObservableCollection<Compra>(respuesta.Data.Compras);
                ComprasSeleccionadas = new List<Compra>();
            }

            return new ViewModelMessage(respuesta);
        }

        public async Task<ViewModelMessage> BuscarCompras()
        {
            // Both lists are emptied before the request, so a failed search leaves the page empty
            // and drops the selection. On success the page returns to 1 and NoData, which depends
            // on the list count, is refreshed.
            Compras.Clear();
            ComprasSeleccionadas.Clear();

            ApiResponse<ComprasResponse> respuesta = await ApiServices.ObtenerMovimientosCliente(0, _fechaMinima, _fechaMaxima.AddDays(1), RegsByPage);

            if (respuesta.Success)
            {
                Paginas = respuesta.Data.MaxPaginas;
                PaginaActual = 1;
                foreach (var compra in respuesta.Data.Compras)
                {
                    Compras.Add(compra);
                }
                OnPropertyChanged("Compras");
                OnPropertyChanged("NoData");
            }

            return new ViewModelMessage(respuesta);
        }

        public void SeleccionarCompra(long id, int tipo)
        {
            // Every purchase on the page that matches both Id and Tipo has its flag toggled, and
            // the selection list follows the new flag.
            foreach (var item in Compras)
            {
                
                if (item.Id == id && item.Tipo == tipo)
                {
                    item.IsSelected = !(item.IsSelected);
                    if (item.IsSelected)
                    {
                        this.SeleccionadosAgregarCompra(item);
                    }
                    else
                    {
                        this.SeleccionadosEliminarCompra(item);
                    }
                }

            }
        }

        protected void SeleccionadosAgregarCompra(Compra c)//agrega un a compra a la seleccion de todas las paginas
        {
            // A purchase already selected with the same Id and Tipo is not added again, so the
            // list holds no duplicates.
            bool seleccionado = false;
            foreach (Compra comp in ComprasSeleccionadas)
			{
                if (comp.Id == c.Id && comp.Tipo == c.Tipo)
                {
                    seleccionado = true;
                    break;
                }
			}
            if (!seleccionado)
            {
                ComprasSeleccionadas.Add(c);
            }
        }
        protected void SeleccionadosEliminarCompra(Compra c)//elimina un a compra a la seleccion de todas las paginas
        {

            foreach (Compra comp in ComprasSeleccionadas)
            {
                if (comp.Id == c.Id && comp.Tipo == c.Tipo)
                {
                    // Leaving the loop right after Remove is required, because a List changed
                    // during foreach throws on the next step.
                    ComprasSeleccionadas.Remove(comp);
                    break;
                }
            }
            
        }

        protected bool SeleccionadosContieneCompra(Compra c)//indica si una compra esta en la seleccion de todas las paginas
        {
            bool seleccionado = false;
            foreach (Compra comp in ComprasSeleccionadas)
            {
                if (comp.Id == c.Id && comp.Tipo == c.Tipo)
                {
                    seleccionado = true;
                    break;
                }
            }
            return seleccionado;
        }
        protected void MarcarSeleccionados()//marca los indicadores desde la lista de compras seleccionadas 
        {

            // Only sets flags to true; purchases not in the selection keep whatever flag the
            // loaded data gave them.
            foreach (Compra comp in Compras)
            {
                if (SeleccionadosContieneCompra(comp))
                {
                    comp.IsSelected = true;
                }
            }

        }

        public async Task<ViewModelMessage> PaginaSiguiente()
        {

            // The offset is the current page times the page size: on page 2 with 5 per page, the
            // request starts at record 10 and the page becomes 3 only after a successful response.
            // On the last page nothing is requested and success is returned.
            if (PaginaActual < Paginas)
            {
                Compras.Clear();
                ApiResponse<ComprasResponse> respuesta = await ApiServices.ObtenerMovimientosCliente(PaginaActual*RegsByPage, _fechaMinima, _fechaMaxima.AddDays(1), RegsByPage);

                if (respuesta.Success)
                {
                    Paginas = respuesta.Data.MaxPaginas;
                    PaginaActual = PaginaActual+1;
                    foreach (var compra in respuesta.Data.Compras)
                    {
                        Compras.Add(compra);
                    }
                    MarcarSeleccionados();
                    OnPropertyChanged("Compras");
                }

                return new ViewModelMessage(respuesta);
            }else
            {
                return ViewModelMessage.SuccessMessage(null);
            }
        }

        public async Task<ViewModelMessage> PaginaAnterior()
        {

            if (PaginaActual > 1)
            {
                Compras.Clear();
                // The page number is lowered before the request so the offset is for the new page.
                // Going back from page 3, the page becomes 2 and records start at (2 - 1) × 5 = 5.
                PaginaActual = PaginaActual -1;
                ApiResponse<ComprasResponse> respuesta = await ApiServices.ObtenerMovimientosCliente((PaginaActual-1) * RegsByPage, _fechaMinima, _fechaMaxima.AddDays(1), RegsByPage);

                if (respuesta.Success)
                {
                    Paginas = respuesta.Data.MaxPaginas;
                    foreach (var compra in respuesta.Data.Compras)
                    {
                        Compras.Add(compra);
                    }
                    MarcarSeleccionados();
                    OnPropertyChanged("Compras");
                }

                return new ViewModelMessage(respuesta);
            }else
            {
                return ViewModelMessage.SuccessMessage(null);
            }
        }

        public async Task<ViewModelMessage> PedirFactura() {
            // Built from every selected purchase on all pages. If IsValid rejects it, the
            // no-purchases message is returned without calling the server.
            FacturaRequest request = new FacturaRequest(ComprasSeleccionadas);
            if (request.IsValid())
            {
                return new ViewModelMessage(await ApiServices.PedirFactura(request));
            }
            else
            {
                return ViewModelMessage.ErrorMessage(Language.Mensaje_FacturaSinCompras, ResponseResults.FIELD_EMPTY);
            }
            
        }
    }
}
