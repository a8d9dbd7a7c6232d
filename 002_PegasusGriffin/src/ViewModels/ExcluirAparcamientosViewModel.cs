/*
 * Loads parking lots and licence plates, then shows the parking exclusions (a parking lot paired
 * with a plate) five rows per page, filling in each row's lot name and plate number from those two
 * lists. InicializarDatos must run first, because it fills the lookup lists that Refresh,
 * PaginaSiguiente and PaginaAnterior use for every page they load. Adding or deleting an exclusion
 * calls the server and then runs Refresh, so the view always goes back to page 1 afterwards. Every
 * method reports its outcome as a ViewModelMessage instead of throwing on a failed API response.
 */
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Pegasus.Griffin.ViewModels
{
    public class ExcluirAparcamientosViewModel : BaseViewModel
    {
        /// <summary>
        /// The public collections are the pick lists for the view. The private lists hold the same
        /// items and are searched by id to name each exclusion row. The two Seleccionado fields are
        /// the user's picks, which AgregarExcepcion reads.
        /// </summary>
        public ObservableCollection<Matricula> Matriculas;
        private List<Matricula> matriculas;
        public Matricula MatriculaSeleccionada;
        public ObservableCollection<AparcamientoSimplificado> Aparcamientos;
        private List<AparcamientoSimplificado> aparcamientos;
        public AparcamientoSimplificado AparcamientoSeleccionado;

        /// <summary>
        /// Holds only the rows of the current page, so NoData and the duplicate check in
        /// AgregarExcepcion see only those rows.
        /// </summary>
        public ObservableCollection<AparcamientoExcluido> AparcamientosExcluidos;

        public bool NoData
        {
            get { return AparcamientosExcluidos.Count == 0; }
        }

        /// <summary>
        /// Page size for the server query; a page's offset is (page - 1) * RegsByPage, so page 3
        /// starts at record 10.
        /// </summary>
        private const int RegsByPage = 5;
        private int _paginaActual = 1;

        public int PaginaActual
        {
            get
            {
                return _paginaActual;
            }
            set 
            {
                _paginaActual = value;
                OnPropertyChanged(nameof(PaginaActual));
            }
        }

        private int _paginas = 1;

        public int Paginas
        {
            get
            {
                return _paginas;
            }
            set
            {
                _paginas = value;
                OnPropertyChanged(nameof(Paginas));
            }
        }

        /// <summary>
        /// The lots and plates are fetched before the first page, since naming the page's rows
        /// needs both. The first failed call returns its error, and nothing later in the method
        /// runs.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            ApiResponse<List<AparcamientoSimplificado>> responseAparcamientos = await ApiServices.ObtenerAparcamientosSimplificado();
            if (!responseAparcamientos.Success)
                return ViewModelMessage.ErrorMessage(responseAparcamientos.ResultMessage, ResponseResults.SERVER_ERROR);
            aparcamientos = responseAparcamientos.Data;
            ApiResponse<List<Matricula>> responseMatriculas = await ApiServices.ObtenerMatriculas();
            if (!responseMatriculas.Success)
                return ViewModelMessage.ErrorMessage(responseMatriculas.ResultMessage, ResponseResults.SERVER_ERROR);
            matriculas = responseMatriculas.Data;

            // Offset 0 with RegsByPage rows requests the first page; MaxPaginas gives the total
            // page count for the pager.
            ApiResponse<AparcamientoExcepcionesResponse> response = await ApiServices.ObtenerExcepcionesDeAparcamientos(0, RegsByPage);
            if(!response.Success)
                return ViewModelMessage.ErrorMessage(response.ResultMessage, ResponseResults.SERVER_ERROR);

            Paginas = response.Data.MaxPaginas;

            foreach (AparcamientoExcluido aparcamientoExcluido in response.Data.Aparcamientos)
            {
                // First() throws if no item matches, so every id in an exclusion must be present
                // in the loaded lots and plates.
                aparcamientoExcluido.Aparcamiento = aparcamientos.Where(x => x.Id == aparcamientoExcluido.IdAparcamiento).First().Nombre;
                aparcamientoExcluido.Matricula = matriculas.Where(x => x.Id == aparcamientoExcluido.IdMatricula).First().NumeroMatricula;
            }

            Aparcamientos = new ObservableCollection<AparcamientoSimplificado>(aparcamientos);
            Matriculas = new ObservableCollection<Matricula>(matriculas);

            AparcamientosExcluidos = new ObservableCollection<AparcamientoExcluido>(response.Data.Aparcamientos);

            return ViewModelMessage.SuccessMessage(response.ResultMessage);
        }

        /// <summary>
        /// Reloads page 1 into the existing collection, keeping the instance that the view is bound
        /// to, and resets the page counter.
        /// </summary>
        public async Task<ViewModelMessage> Refresh()
        {
            AparcamientosExcluidos.Clear();

            ApiResponse<AparcamientoExcepcionesResponse> response = await ApiServices.ObtenerExcepcionesDeAparcamientos(0, RegsByPage);
            if (!response.Success)
                return ViewModelMessage.ErrorMessage(response.ResultMessage, ResponseResults.SERVER_ERROR);
           
            PaginaActual = 1;
            Paginas = response.Data.MaxPaginas;

            foreach (AparcamientoExcluido aparcamientoExcluido in response.Data.Aparcamientos)
            {
                aparcamientoExcluido.Aparcamiento = aparcamientos.Where(x => x.Id == aparcamientoExcluido.IdAparcamiento).First().Nombre;
                aparcamientoExcluido.Matricula = matriculas.Where(x => x.Id == aparcamientoExcluido.IdMatricula).First().NumeroMatricula;

                AparcamientosExcluidos.Add(aparcamientoExcluido);
            }

            // NoData is computed from the collection, so it is raised by hand here to refresh the
            // empty-state display.
            OnPropertyChanged(nameof(AparcamientosExcluidos));
            OnPropertyChanged(nameof(NoData));

            return ViewModelMessage.SuccessMessage(response.ResultMessage);
        }

        /// <summary>
        /// On page 2 of 4 the offset is 2 * 5 = 10 and the page becomes 3. The offset uses the old
        /// value because the counter only moves after a successful request, so a failure leaves the
        /// page number unchanged.
        /// </summary>
        public async Task<ViewModelMessage> PaginaSiguiente()
        {
            if (PaginaActual < Paginas)
            {
                AparcamientosExcluidos.Clear();

                ApiResponse<AparcamientoExcepcionesResponse> response = await ApiServices.ObtenerExcepcionesDeAparcamientos(PaginaActual * RegsByPage, RegsByPage);
                if (!response.Success)
                    return ViewModelMessage.ErrorMessage(response.ResultMessage, ResponseResults.SERVER_ERROR);

                PaginaActual++;

                foreach (AparcamientoExcluido aparcamientoExcluido in response.Data.Aparcamientos)
                {
                    aparcamientoExcluido.Aparcamiento = aparcamientos.Where(x => x.Id == aparcamientoExcluido.IdAparcamiento).First().Nombre;
                    aparcamientoExcluido.Matricula = matriculas.Where(x => x.Id == aparcamientoExcluido.IdMatricula).First().NumeroMatricula;

                    AparcamientosExcluidos.Add(aparcamientoExcluido);
                }

                OnPropertyChanged(nameof(AparcamientosExcluidos));
                OnPropertyChanged(nameof(NoData));

                return ViewModelMessage.SuccessMessage(response.ResultMessage);
            }
            // Already on the last page: no request is made, and the error carries a null message.
            return ViewModelMessage.ErrorMessage(null, ResponseResults.SERVER_ERROR);
        }

        public async Task<ViewModelMessage> PaginaAnterior()
        {
            if (PaginaActual > 1)
            {
                AparcamientosExcluidos.Clear();

                // The pre-decrement changes PaginaActual before the request. From page 3 it
                // becomes 2, and the offset is (2 - 1) * 5 = 5. As in PaginaSiguiente, a failure
                // keeps the page the user was on.
                ApiResponse<AparcamientoExcepcionesResponse> response = await ApiServices.ObtenerExcepcionesDeAparcamientos((--PaginaActual -1) * RegsByPage, RegsByPage);
                if (!response.Success)
                {
                    // Undoes the pre-decrement so the counter still shows the page the user was
                    // on.
                    PaginaActual++;
                    return ViewModelMessage.ErrorMessage(response.ResultMessage, ResponseResults.SERVER_ERROR);
                }

                foreach (AparcamientoExcluido aparcamientoExcluido in response.Data.Aparcamientos)
                {
                    aparcamientoExcluido.Aparcamiento = aparcamientos.Where(x => x.Id == aparcamientoExcluido.IdAparcamiento).First().Nombre;
                    aparcamientoExcluido.Matricula = matriculas.Where(x => x.Id == aparcamientoExcluido.IdMatricula).First().NumeroMatricula;

                    AparcamientosExcluidos.Add(aparcamientoExcluido);
                }

                OnPropertyChanged(nameof(AparcamientosExcluidos));
                OnPropertyChanged(nameof(NoData));

                return ViewModelMessage.SuccessMessage(response.ResultMessage);
            }
            // Already on page 1: no request is made.
            return ViewModelMessage.ErrorMessage(null, ResponseResults.SERVER_ERROR);
        }

        /// <summary>
        /// The id is looked up only among the rows on screen. The server call is keyed by the lot
        /// and plate pair rather than by the row id, and an id that isn't found returns an error
        /// with a null message.
        /// </summary>
        public async Task<ViewModelMessage> EliminarExcepcion(long id)
        {
            AparcamientoExcluido aparcamientoExcluido = AparcamientosExcluidos.Where(x => x.Id == id).FirstOrDefault();
            if(aparcamientoExcluido != null)
            {
                ApiResponse response = await ApiServices.EliminarExcepcionAparcamiento(aparcamientoExcluido.IdAparcamiento, aparcamientoExcluido.IdMatricula);
                if (response.Success)
                    return await Refresh();
                return ViewModelMessage.ErrorMessage(response.ResultMessage, ResponseResults.SERVER_ERROR);
            }
            return ViewModelMessage.ErrorMessage(null, ResponseResults.SERVER_ERROR);
        }

        public async Task<ViewModelMessage> AgregarExcepcion()
        {
            // Both a lot and a plate must be picked. The duplicate check covers only the current
            // page, so a pair listed on another page reaches the server.
            if(AparcamientoSeleccionado != null && MatriculaSeleccionada != null)
            {
                if(AparcamientosExcluidos.Any(x=>x.IdAparcamiento == AparcamientoSeleccionado.Id && x.IdMatricula == MatriculaSeleccionada.Id))
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_ExcepcionDuplicada, ResponseResults.SERVER_ERROR);
                }

                ApiResponse response = await ApiServices.CrearExcepcionAparcamiento(AparcamientoSeleccionado.Id, MatriculaSeleccionada.Id);
                if (response.Success)
                    return await Refresh();
                return ViewModelMessage.ErrorMessage(response.ResultMessage, ResponseResults.SERVER_ERROR);
            }
            // When both picks are missing, the parking-lot message is the one returned.
            return AparcamientoSeleccionado==null?ViewModelMessage.ErrorMessage(Language.ERROR_ExcepcionAparcamiento, ResponseResults.SERVER_ERROR):ViewModelMessage.ErrorMessage(Language.ERROR_ExcepcionMatricula, ResponseResults.SERVER_ERROR);
        }
    }
}
