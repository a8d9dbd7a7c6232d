/*
 * Loads a client's contracts from the API in pages of five and exposes the current page, the page
 * count and an empty flag for binding. InicializarDatos and ActualizarTabla fetch from offset 0
 * and set page 1. PaginaSiguiente and PaginaAnterior compute an offset from PaginaActual and
 * refill the list. MaxPaginas is refreshed from each successful response, and both paging bounds
 * checks read it. InicializarDatos assigns a new collection, while the other methods clear and
 * refill the existing one.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.ViewModels
{
    public class ContratosAbonadosViewModel : BaseViewModel
    {
        public ObservableCollection<Contrato> Contratos = new ObservableCollection<Contrato>();

        private int _paginaActual;
        private int _maxPaginas;

        /// <summary>
        /// Used both as the request size and in the offset arithmetic, so page n starts at offset
        /// (n-1)*5.
        /// </summary>
        private const int registrosPorPagina = 5;

        /// <summary>
        /// Computed on each read, so a bound view only sees a change when a method raises the
        /// "NoData" notification.
        /// </summary>
        public bool NoData => Contratos.Count == 0;

        public int PaginaActual
        {
            get => _paginaActual;
            set
            {
                _paginaActual = value;
                OnPropertyChanged("PaginaActual");
            }
        }

        public int MaxPaginas
        {
            get => _maxPaginas;
            set
            {
                _maxPaginas = value;
                OnPropertyChanged("MaxPaginas");
            }
        }

        // METODOS AUXILIARES

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // First page starts at offset 0; Contratos is only replaced here on success, and stays
            // empty after a failure.
            ApiResponse<ContratosResponse> response = await ApiServices.ObtenerAbonosCliente(0, registrosPorPagina);

            if (response.Success)
            {
                MaxPaginas = response.Data.MaxPaginas;
                Contratos = new ObservableCollection<Contrato>(response.Data.Contratos);
                PaginaActual = 1;
            }

            OnPropertyChanged("NoData");

            return new ViewModelMessage(response);
        }
        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            // From page 2 of 3 this requests offset 2*5 = 10, which is page 3. On the last page
            // nothing is requested and a success message with null is returned.
            if (PaginaActual < MaxPaginas)
            {
                // Cleared before the request, so if the request fails the list stays empty while
                // PaginaActual keeps its value.
                Contratos.Clear();

                ApiResponse<ContratosResponse> response = await ApiServices.ObtenerAbonosCliente(PaginaActual * registrosPorPagina, registrosPorPagina); ;

                if (response.Success)
                {
                    MaxPaginas = response.Data.MaxPaginas;
                    foreach (var item in response.Data.Contratos)
                    {
                        Contratos.Add(item);
                    }
                    PaginaActual++;
                }

                OnPropertyChanged("Contratos");
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage(null);
        }
        public async Task<ViewModelMessage> PaginaAnterior()
        {
            if (PaginaActual > 1)
            {
                Contratos.Clear();

                // The page number is decremented before the offset is computed, so going back from
                // page 3 fetches from offset (2-1)*5 = 5; it is restored if the request fails.
                ApiResponse<ContratosResponse> response = await ApiServices.ObtenerAbonosCliente((--PaginaActual - 1) * registrosPorPagina, registrosPorPagina); ;

                if (response.Success)
                {
                    MaxPaginas = response.Data.MaxPaginas;
                    foreach (var item in response.Data.Contratos)
                    {
                        Contratos.Add(item);
                    }
                }
                else
                    PaginaActual++;
                OnPropertyChanged("Contratos");
                return new ViewModelMessage(response);
            }
            return ViewModelMessage.SuccessMessage(null);
        }
        /// <summary>
        /// Reloads the first page by clearing and refilling the existing collection instead of
        /// assigning a new one.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarTabla()
        {
            Contratos.Clear();

            ApiResponse<ContratosResponse> response = await ApiServices.ObtenerAbonosCliente(0, registrosPorPagina);

            if (response.Success)
            {
                MaxPaginas = response.Data.MaxPaginas;
                foreach (var item in response.Data.Contratos)
                {
                    Contratos.Add(item);
                }
                PaginaActual = 1;
            }
            OnPropertyChanged("Contratos");
            OnPropertyChanged("NoData");
            return new ViewModelMessage(response);
        }
    }
}
