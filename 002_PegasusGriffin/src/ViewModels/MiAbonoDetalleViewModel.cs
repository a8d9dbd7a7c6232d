/*
 * Keeps two plate collections for one pass, which must be set in ContratoActual before
 * InicializarDatos runs. Loading fills Matriculas with the pass's own plates, loads the pass's car
 * parks, then puts the client's remaining plates in MatriculasSinAgregar. AgregarMatricula and
 * QuitarMatricula move plates between the two collections and then refresh the computed price
 * properties. The renewal choice stays local in Renovacion until ActualizarRenovacionContrato
 * succeeds, which then writes it into ContratoActual.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Detail of a monthly pass: turns auto-renewal on or off and buys supplementary plates. Plates
    /// already on the contract are marked Comprada; plates added here are not, and only those are
    /// paid for.
    /// </summary>
    class MiAbonoDetalleViewModel : BaseViewModel
    {
        #region Propiedades

        public Contrato ContratoActual { get; set; }

        public List<AparcamientoSimplificado> Aparcamientos;

        /// <summary>
        /// Suplementos, PrecioSuplementos and PuedeComprar are computed from this collection, so
        /// every change to it is followed by NotificarSuplementos.
        /// </summary>
        public ObservableCollection<Matricula> Matriculas = new ObservableCollection<Matricula>();

        public ObservableCollection<Matricula> MatriculasSinAgregar = new ObservableCollection<Matricula>();

        /// <summary>
        /// Index 0 is "no", index 1 is "yes", as SeleccionarRenovacion reads it.
        /// </summary>
        public List<string> Renovaciones = new List<string>() { Language.No, Language.Si };

        /// <summary>
        /// The page's current choice. ContratoActual.Renovacion changes only after the server
        /// accepts it.
        /// </summary>
        public bool Renovacion { get; private set; }

        public string Descripcion => ContratoActual.Descripcion;

        public string FechaInicio => ModGlobal.IdiomaActual.FormatearFecha(ContratoActual.FechaInicio, DateTimeFormatOptions.DateOnly);

        public string FechaCaducidad => ModGlobal.IdiomaActual.FormatearFecha(ContratoActual.FechaCaducidad, DateTimeFormatOptions.DateOnly);

        /// <summary>
        /// A cancelled or expired pass can be neither renewed nor extended.
        /// </summary>
        public bool NoCaducado => !ContratoActual.Cancelado && ContratoActual.FechaCaducidad > DateTime.Now;

        public string SupplementsInfo => string.Format(Language.Contrato_SuplementosInfoCorto, ModGlobal.PaisActual.FormatearImporte(ContratoActual.Tipo.ValidezContratos.PrecioSuplemento));

        public bool Suplementos => Matriculas.Count > 0;

        /// <summary>
        /// Charges only the plates added on this page: with 3 added and a supplement price of 10,
        /// the amount is 30, formatted for the current country.
        /// </summary>
        public string PrecioSuplementos => ModGlobal.PaisActual.FormatearImporte(MatriculasNuevas.Count * ContratoActual.Tipo.ValidezContratos.PrecioSuplemento);

        public bool PuedeComprar => NoCaducado && MatriculasNuevas.Count > 0;

        /// <summary>
        /// Recomputed on every read, so it always matches the current contents of Matriculas.
        /// </summary>
        private List<long> MatriculasNuevas => Matriculas.Where(x => !x.Comprada).Select(x => x.Id).ToList();

        #endregion

        #region Overrides

        /// <summary>
        /// ContratoActual must be set before this runs. The plates that can be added are the
        /// client's plates not yet on the contract.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            Renovacion = ContratoActual.Renovacion;
            Matriculas.Clear();
            // A contract without a plate list counts as empty. Flagging its plates as Comprada
            // keeps them out of MatriculasNuevas and out of reach of QuitarMatricula.
            foreach (Matricula matricula in ContratoActual.Matriculas ?? new List<Matricula>())
            {
                matricula.Comprada = true;
                Matriculas.Add(matricula);
            }

            ApiResponse<List<AparcamientoSimplificado>> aparcamientosResponse = await ApiServices.ObtenerAparcamientosContrato(ContratoActual.Tipo.TipoId);
            // On this failure, MatriculasSinAgregar keeps whatever it held before.
            if (!aparcamientosResponse.Success)
                return new ViewModelMessage(aparcamientosResponse);

            Aparcamientos = aparcamientosResponse.Data.OrderBy(x => x.Nombre).ToList();

            ApiResponse<List<Matricula>> matriculasResponse = await ApiServices.ObtenerMatriculas();
            if (matriculasResponse.Success)
            {
                MatriculasSinAgregar.Clear();
                // Plates are matched by id. If the client has plates 1, 2 and 3 and the contract
                // holds 2, plates 1 and 3 can be added.
                foreach (Matricula matricula in matriculasResponse.Data.Where(x => !Matriculas.Any(m => m.Id == x.Id)))
                {
                    MatriculasSinAgregar.Add(matricula);
                }
            }

            // When the plate lookup fails, the error is returned and MatriculasSinAgregar keeps
            // its previous contents.
            return new ViewModelMessage(matriculasResponse);
        }

        #endregion

        #region Functions

        public void AgregarMatricula(long id)
        {
            Matricula matricula = MatriculasSinAgregar.FirstOrDefault(x => x.Id == id);
            if (matricula != null)
            {
                // Marking the plate as not bought counts it in MatriculasNuevas and lets
                // QuitarMatricula take it back off.
                matricula.Comprada = false;
                MatriculasSinAgregar.Remove(matricula);
                Matriculas.Add(matricula);
                NotificarSuplementos();
            }
        }

        /// <summary>
        /// Only plates added on this page can be taken off; plates already paid for stay.
        /// </summary>
        public void QuitarMatricula(long id)
        {
            Matricula matricula = Matriculas.FirstOrDefault(x => x.Id == id && !x.Comprada);
            if (matricula != null)
            {
                Matriculas.Remove(matricula);
                MatriculasSinAgregar.Add(matricula);
                NotificarSuplementos();
            }
        }

        public void SeleccionarRenovacion(int indice)
        {
            // Any index other than 1, negative ones included, means no renewal.
            Renovacion = indice == 1;
        }

        public async Task<ViewModelMessage> ActualizarRenovacionContrato()
        {
            RenovacionRequest request = new RenovacionRequest()
            {
                Renovacion = Renovacion,
                IdContrato = ContratoActual.Id,
                FechaOperacion = DateTime.Now,
                FechaOperacionUTC = DateTime.UtcNow
            };

            if (!request.IsValid())
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);

            ApiResponse response = await ApiServices.ActualizarRenovacion(request);
            // After a failed call the contract keeps its stored value, while Renovacion still
            // holds the choice made on screen.
            if (response.Success)
                ContratoActual.Renovacion = Renovacion;

            return new ViewModelMessage(response);
        }

        /// <summary>
        /// Pays for the plates added on this page; with none added nothing is sent.
        /// </summary>
        public async Task<ViewModelMessage> ComprarSuplementosAddicionales()
        {
            // The ids are taken at this moment, so they cover exactly the plates in Matriculas
            // that are not marked Comprada.
            ComprarSuplementosRequest request = new ComprarSuplementosRequest()
            {
                IdContratoCliente = ContratoActual.Id,
                MatriculasIds = MatriculasNuevas,
                FechaCompra = DateTime.Now
            };

            if (!request.IsValid())
                return ViewModelMessage.ErrorMessage(Language.ERROR_SinSuplementos, ResponseResults.FIELD_EMPTY);

            return new ViewModelMessage(await ApiServices.AbonarSuplementos(request));
        }

        /// <summary>
        /// These three properties are computed and have no setters, so the page learns of a change
        /// only through these explicit notifications.
        /// </summary>
        private void NotificarSuplementos()
        {
            OnPropertyChanged(nameof(Suplementos));
            OnPropertyChanged(nameof(PrecioSuplementos));
            OnPropertyChanged(nameof(PuedeComprar));
        }

        #endregion
    }
}
