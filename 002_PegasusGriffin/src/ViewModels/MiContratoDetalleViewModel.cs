using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.RequestModels;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Detail of a multi-entry pass. Until the pass is activated its start date can be moved, in
    /// two steps like the purchase: a check that may ask for confirmation, then the change.
    /// </summary>
    class MiContratoDetalleViewModel : BaseViewModel
    {
        #region Propiedades

        public Contrato ContratoActual;

        public List<AparcamientoSimplificado> Aparcamientos;

        public string Descripcion => ContratoActual.Descripcion;

        public string Matricula => ContratoActual.NumeroMatriculaPrincipal;

        /// <summary>
        /// An inactive pass has no start time yet, so only its date is shown, and no end.
        /// </summary>
        public string FechaInicio => ModGlobal.IdiomaActual.FormatearFecha(ContratoActual.FechaInicio, ContratoActual.Activo ? DateTimeFormatOptions.Full : DateTimeFormatOptions.DateOnly);

        public string FechaCaducidad => ContratoActual.Activo ? ModGlobal.IdiomaActual.FormatearFecha(ContratoActual.FechaCaducidadMultientrada, DateTimeFormatOptions.Full) : "--/--/---- --:--";

        /// <summary>
        /// The start date can be changed only while the pass is neither activated nor cancelled.
        /// </summary>
        public bool EditarMultientradaVisible => !ContratoActual.Activo && !ContratoActual.Cancelado;

        private bool _mostrarEditarMultientrada;

        public bool MostrarEditarMultientrada
        {
            get { return _mostrarEditarMultientrada; }
            set
            {
                _mostrarEditarMultientrada = value;
                OnPropertyChanged(nameof(MostrarEditarMultientrada));
            }
        }

        private DateTime _fechaInicioNueva;

        public DateTime FechaInicioNueva
        {
            get { return _fechaInicioNueva; }
            set
            {
                _fechaInicioNueva = value;
                OnPropertyChanged(nameof(FechaInicioNueva));
            }
        }

        /// <summary>
        /// Same window as when buying a pass: from today to two months ahead.
        /// </summary>
        public DateTime FechaMinimaNueva => DateTime.Today;

        public DateTime FechaMaximaNueva => DateTime.Today.AddMonths(2);

        #endregion

        #region Overrides

        /// <summary>
        /// ContratoActual must be set before this runs.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            FechaInicioNueva = ContratoActual.FechaInicio.Date < DateTime.Today ? DateTime.Today : ContratoActual.FechaInicio.Date;

            ApiResponse<List<AparcamientoSimplificado>> response = await ApiServices.ObtenerAparcamientosContrato(ContratoActual.Tipo.TipoId);
            if (response.Success)
            {
                Aparcamientos = response.Data.OrderBy(x => x.Nombre).ToList();
            }

            return new ViewModelMessage(response);
        }

        #endregion

        #region Functions

        /// <summary>
        /// First step: checks the new date and, when it is today, asks the server whether the pass
        /// can be activated now for its plate. Nothing changes here.
        /// </summary>
        public async Task<ViewModelMessage> EditarFechaMultientradaPaso1()
        {
            ActualizarFechaMultientradaRequest request = CrearRequest();
            if (!request.IsValid())
                return ViewModelMessage.ErrorMessage(Language.ERROR_FechaInferior, ResponseResults.FIELD_INCORRECT);

            if (request.FechaInicio == DateTime.Today && ContratoActual.Matriculas != null && ContratoActual.Matriculas.Count > 0)
            {
                return new ViewModelMessage(await ApiServices.ComprobarActivacionMultientrada(new ComprobarActivacionMultientradaRequest() { ClientsPlateId = ContratoActual.Matriculas[0].Id, ContractId = ContratoActual.Tipo.TipoId }));
            }

            return ViewModelMessage.SuccessMessage(null);
        }

        /// <summary>
        /// Second step: sends the change, built again from the date on screen.
        /// </summary>
        public async Task<ViewModelMessage> EditarFechaMultientradaPaso2()
        {
            ActualizarFechaMultientradaRequest request = CrearRequest();
            if (!request.IsValid())
                return ViewModelMessage.ErrorMessage(Language.ERROR_FechaInferior, ResponseResults.FIELD_INCORRECT);

            return new ViewModelMessage(await ApiServices.ActualizarFechaMultientrada(request));
        }

        private ActualizarFechaMultientradaRequest CrearRequest()
        {
            return new ActualizarFechaMultientradaRequest()
            {
                ClientsContractId = ContratoActual.Id,
                FechaInicio = FechaInicioNueva.Date
            };
        }

        #endregion
    }
}
