/*
 * Drives the purchase of a season contract, whose ContratoActual the caller sets before use.
 * InicializarDatos loads the car parks valid for that contract and the user's plates, and resets
 * the start date. After that the two purchase steps run in order. Both steps copy the chosen
 * plate, the start date and the contract into the same PagoRequest and validate it the same way.
 * Step 1 only checks multi-entry activation with the server when the contract starts today, and
 * step 2 sends the payment. PagoRequest is created only by InicializarDatos, so that method must
 * run first.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.RequestModels;
using Pegasus.Griffin.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    public class ComprarBonoViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts at -1 until a plate is chosen; the value is sent as the single entry of
        /// PagoRequest.IdsMatriculas.
        /// </summary>
        public long Matricula { get; set; } = -1;
        public TipoContrato ContratoActual;
        private PagoRequest PagoRequest;
        public List<AparcamientoSimplificado> Aparcamientos;
        public ObservableCollection<Matricula> Matriculas;
        public string Descripcion
        {
            get
            {
                return ContratoActual.Descripcion;
            }
        }

        public string Nombre
        {
            get
            {
                return ContratoActual.Nombre;
            }
        }

        public string Precio
        {
            get
            {
                // Puts the localized purchase label in front of the price formatted for the
                // current country.
                return Language.Contrato_Comprar2 + " " + ModGlobal.PaisActual.FormatearImporte(ContratoActual.Precio);
            }
        }

        private DateTime _fechaInicio;
        public DateTime FechaInicio {
            get { return _fechaInicio; }
            set
            {
                _fechaInicio = value;
                OnPropertyChanged("FechaInicio");
                // FechaCaducidad is notified as well, so anything bound to it is refreshed when
                // the start date moves.
                OnPropertyChanged("FechaCaducidad");
            }
        }

        /// <summary>
        /// The selectable start window runs from now to two months ahead, and both ends are
        /// recomputed on every read.
        /// </summary>
        public DateTime FechaMinima
        {
            get
            {
                return DateTime.Now;
            }
        }

        public DateTime FechaMaxima
        {
            get
            {
                return DateTime.Now.AddMonths(2);
            }
        }

        private bool _aceptarTerminos = false;
        public bool AceptarTerminos
        {
            get
            {
                return _aceptarTerminos;
            }
            set {
                _aceptarTerminos = value;
                OnPropertyChanged("AceptarTerminos");
            }
        }

        

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // A new request is built on every initialization, so nothing from an earlier purchase
            // remains in it.
            PagoRequest = new PagoRequest(0L);

            ApiResponse<List<AparcamientoSimplificado>> aparcamientosResponse = await ApiServices.ObtenerAparcamientosContrato(ContratoActual.TipoId);
            if (aparcamientosResponse.Success)
            {
                // Car parks are sorted by name. Plates are only requested when this call succeeds.
                // If the plates fail, the start date is still reset to today and the plate error
                // is what gets returned.
                Aparcamientos = new List<AparcamientoSimplificado>(aparcamientosResponse.Data.OrderBy(x => x.Nombre).ToList());

                ApiResponse<List<Matricula>> matriculaResponse = await ApiServices.ObtenerMatriculas();
                if (matriculaResponse.Success)
                {
                    Matriculas = new ObservableCollection<Matricula>(matriculaResponse.Data);
                }

                FechaInicio = DateTime.Today;
                return new ViewModelMessage(matriculaResponse);
            }
            else {
                return new ViewModelMessage(aparcamientosResponse);
            }
        }


        public async Task<ViewModelMessage> ComprarContratoPaso1()
        {
            PagoRequest.TipoId = ContratoActual.TipoId;
            // The time of day is dropped from the start date so that the comparison with
            // DateTime.Today in step 1 matches a start on the current day.
            PagoRequest.FechaInicio = new DateTime(FechaInicio.Year, FechaInicio.Month, FechaInicio.Day);
            PagoRequest.IdsMatriculas = new List<long>() { Matricula };
            PagoRequest.Renovacion = false;
            // Terms are checked only once the request is valid. When validation fails,
            // FechaInicioValida separates a start date that is too early from other missing
            // fields.
            if (PagoRequest.IsValid())
            {
                if (AceptarTerminos)
                {
                    // A contract that starts today is checked with the server for the chosen plate
                    // and contract before paying. A later start needs no check and succeeds with
                    // no data.
                    if (PagoRequest.FechaInicio == DateTime.Today)
                    {
                        return new ViewModelMessage(await ApiServices.ComprobarActivacionMultientrada(new ComprobarActivacionMultientradaRequest() { ClientsPlateId = Matricula, ContractId = ContratoActual.TipoId }));
                    }
                    else {
                        return ViewModelMessage.SuccessMessage(null);
                    }
                }
                else {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_TerminosAbonado, ResponseResults.FIELD_INCORRECT);
                }
            }
            else {
                if (PagoRequest.FechaInicioValida())
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);
                }
                else {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_FechaInferior, ResponseResults.FIELD_EMPTY);
                }
            }
        }

        public async Task<ViewModelMessage> ComprarContratoPaso2()
        {
            // Fills the request exactly as step 1 does, so a plate or date changed between the
            // steps is picked up. Validation and error messages match step 1, and only a valid
            // request with accepted terms reaches AbonarContrato.
            PagoRequest.TipoId = ContratoActual.TipoId;
            PagoRequest.FechaInicio = new DateTime(FechaInicio.Year, FechaInicio.Month, FechaInicio.Day);
            PagoRequest.IdsMatriculas = new List<long>() { Matricula };
            PagoRequest.Renovacion = false;
            if (PagoRequest.IsValid())
            {
                if (AceptarTerminos)
                {
                    return new ViewModelMessage(await ApiServices.AbonarContrato(PagoRequest));
                }
                else
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_TerminosAbonado, ResponseResults.FIELD_INCORRECT);
                }
            }
            else
            {
                if (PagoRequest.FechaInicioValida())
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);
                }
                else
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_FechaInferior, ResponseResults.FIELD_EMPTY);
                }
            }
        }
    }
}
