/*
 * Loads the client's open charges from the past year into Cargas and exposes NoData for an
 * empty-state view. PararCarga builds a stop request for one charge id, checks it locally and
 * sends it. TieneMatriculasEnParking turns a successful "no" from the server into an error
 * carrying the NuevaCarga_Info text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// The client's charges that have not finished yet, each of which can be stopped.
    /// </summary>
    class CargaActualViewModel : BaseViewModel
    {
        #region Propiedades

        /// <summary>
        /// Starts empty, so NoData is true before loading; on success the list is replaced rather
        /// than refilled.
        /// </summary>
        public List<Carga> Cargas = new List<Carga>();

        /// <summary>
        /// Only the request at offset 0 is made, so at most these first 20 records are asked for.
        /// </summary>
        private const int registros = 20;

        public bool NoData => Cargas.Count == 0;

        #endregion

        #region Overrides

        /// <summary>
        /// Asks for unfinished charges started within the last year.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            FiltroCargasRequest filtro = new FiltroCargasRequest()
            {
                FechaInicio = DateTime.Now.AddYears(-1),
                FechaFin = DateTime.Now,
                Abiertas = true,
                RegistroActual = 0,
                Registros = registros
            };

            ApiResponse<List<Carga>> response = await ApiServices.ObtenerCargas(filtro);

            if (response.Success)
            {
                // Cargas is a field and raises no change itself; only NoData is notified.
                Cargas = response.Data;
                OnPropertyChanged(nameof(NoData));
            }

            return new ViewModelMessage(response);
        }

        #endregion

        #region Functions

        public async Task<ViewModelMessage> PararCarga(int idCarga)
        {
            PararCargaRequest request = new PararCargaRequest() { IdCarga = idCarga };

            // An id that fails IsValid returns FIELD_EMPTY without calling the server.
            if (!request.IsValid())
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);

            return new ViewModelMessage(await ApiServices.PararCarga(request));
        }

        /// <summary>
        /// Succeeds only when one of the client's plates is still inside a car park.
        /// </summary>
        public async Task<ViewModelMessage> TieneMatriculasEnParking()
        {
            ApiResponse<bool> response = await ApiServices.ObtenerHayMatriculasEnParking();

            // A failed call is passed through unchanged; only a successful false becomes the
            // NO_PLATES_IN_PARK error.
            if (response.Success && !response.Data)
                return ViewModelMessage.ErrorMessage(Language.NuevaCarga_Info, ResponseResults.NO_PLATES_IN_PARK);

            return new ViewModelMessage(response);
        }

        #endregion
    }
}
