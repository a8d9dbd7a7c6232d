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
    /// Buys a monthly pass for a main plate and optional supplementary plates, for the current or
    /// the next month. The caller sets ContratoActual before InicializarDatos.
    /// </summary>
    class ComprarAbonoViewModel : BaseViewModel
    {
        #region Propiedades

        public TipoContrato ContratoActual { get; set; }

        public List<AparcamientoSimplificado> Aparcamientos;

        public List<Matricula> Matriculas = new List<Matricula>();

        public ObservableCollection<Matricula> MatriculasParaAgregar = new ObservableCollection<Matricula>();

        public ObservableCollection<Matricula> MatriculasSuplementarias = new ObservableCollection<Matricula>();

        /// <summary>
        /// Month names as shown in the picker, and the first day of each in the same order.
        /// </summary>
        public List<string> Meses = new List<string>();
        private List<DateTime> InicioMeses = new List<DateTime>();

        /// <summary>
        /// Index 0 is "no", index 1 is "yes", as SeleccionarRenovacion reads it.
        /// </summary>
        public List<string> Renovaciones = new List<string>() { Language.No, Language.Si };

        private bool Renovacion;

        private long _matricula = -1;

        /// <summary>
        /// Id of the main plate; -1 until one is picked. The main plate cannot also be a
        /// supplementary one.
        /// </summary>
        public long Matricula
        {
            get { return _matricula; }
            set
            {
                _matricula = value;
                Matricula principal = MatriculasSuplementarias.FirstOrDefault(x => x.Id == value);
                if (principal != null)
                    MatriculasSuplementarias.Remove(principal);
                ActualizarMatriculasParaAgregar();
                OnPropertyChanged(nameof(PuedeAgregarSecundarias));
                NotificarSuplementos();
            }
        }

        private DateTime? _fechaInicio;

        /// <summary>
        /// The current month starts today; a later month starts on its first day. Empty until a
        /// month is picked.
        /// </summary>
        public string MesSeleccionado
        {
            set
            {
                int indice = Meses.IndexOf(value);
                if (indice >= 0)
                {
                    _fechaInicio = InicioMeses[indice] < DateTime.Today ? DateTime.Today : InicioMeses[indice];
                    OnPropertyChanged(nameof(FechaInicio));
                    OnPropertyChanged(nameof(FechaCaducidad));
                }
            }
        }

        public string FechaInicio => _fechaInicio == null ? "" : ModGlobal.IdiomaActual.FormatearFecha(_fechaInicio.Value, DateTimeFormatOptions.DateOnly);

        /// <summary>
        /// The last day of the chosen month.
        /// </summary>
        public string FechaCaducidad => _fechaInicio == null ? "" : ModGlobal.IdiomaActual.FormatearFecha(new DateTime(_fechaInicio.Value.Year, _fechaInicio.Value.Month, 1).AddMonths(1).AddDays(-1), DateTimeFormatOptions.DateOnly);

        public string Descripcion => ContratoActual.Descripcion;

        public string SupplementsInfo => string.Format(Language.Contrato_SuplementosInfoCorto, ModGlobal.PaisActual.FormatearImporte(ContratoActual.ValidezContratos.PrecioSuplemento));

        public bool Suplementos => MatriculasSuplementarias.Count > 0;

        public bool PuedeAgregarSecundarias => Matricula > 0;

        /// <summary>
        /// Pass price plus one supplement per extra plate.
        /// </summary>
        public string Precio => ModGlobal.PaisActual.FormatearImporte(ContratoActual.Precio + MatriculasSuplementarias.Count * ContratoActual.ValidezContratos.PrecioSuplemento);

        private bool _aceptarTerminos;

        public bool AceptarTerminos
        {
            get { return _aceptarTerminos; }
            set
            {
                _aceptarTerminos = value;
                OnPropertyChanged(nameof(AceptarTerminos));
            }
        }

        #endregion

        #region Overrides

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            Meses.Clear();
            InicioMeses.Clear();
            DateTime mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            for (int i = 0; i < 2; i++)
            {
                InicioMeses.Add(mes.AddMonths(i));
                Meses.Add(mes.AddMonths(i).ToString("MMMM yyyy"));
            }

            ApiResponse<List<AparcamientoSimplificado>> aparcamientosResponse = await ApiServices.ObtenerAparcamientosContrato(ContratoActual.TipoId);
            if (!aparcamientosResponse.Success)
                return new ViewModelMessage(aparcamientosResponse);

            Aparcamientos = aparcamientosResponse.Data.OrderBy(x => x.Nombre).ToList();

            ApiResponse<List<Matricula>> matriculasResponse = await ApiServices.ObtenerMatriculas();
            if (matriculasResponse.Success)
            {
                Matriculas = matriculasResponse.Data;
                ActualizarMatriculasParaAgregar();
            }

            return new ViewModelMessage(matriculasResponse);
        }

        #endregion

        #region Functions

        public void AgregarMatricula(long id)
        {
            Matricula matricula = MatriculasParaAgregar.FirstOrDefault(x => x.Id == id);
            if (matricula != null)
            {
                MatriculasParaAgregar.Remove(matricula);
                MatriculasSuplementarias.Add(matricula);
                NotificarSuplementos();
            }
        }

        public void QuitarMatricula(long id)
        {
            Matricula matricula = MatriculasSuplementarias.FirstOrDefault(x => x.Id == id);
            if (matricula != null)
            {
                MatriculasSuplementarias.Remove(matricula);
                ActualizarMatriculasParaAgregar();
                NotificarSuplementos();
            }
        }

        public void SeleccionarRenovacion(int indice)
        {
            Renovacion = indice == 1;
        }

        /// <summary>
        /// The main plate goes first in the list. A pass skips the start date rule, so the month is
        /// checked here.
        /// </summary>
        public async Task<ViewModelMessage> ComprarContrato()
        {
            PagoRequest request = new PagoRequest(ContratoActual.TipoId)
            {
                Abono = true,
                IdsMatriculas = new List<long>() { Matricula }.Concat(MatriculasSuplementarias.Select(x => x.Id)).ToList(),
                FechaInicio = _fechaInicio ?? DateTime.Today,
                FechaCompra = DateTime.Now,
                Renovacion = Renovacion
            };

            if (!request.IsValid() || _fechaInicio == null)
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);

            if (!AceptarTerminos)
                return ViewModelMessage.ErrorMessage(Language.ERROR_TerminosAbonado, ResponseResults.FIELD_INCORRECT);

            return new ViewModelMessage(await ApiServices.AbonarContrato(request));
        }

        /// <summary>
        /// Every plate that is neither the main one nor already added.
        /// </summary>
        private void ActualizarMatriculasParaAgregar()
        {
            MatriculasParaAgregar.Clear();
            foreach (Matricula matricula in Matriculas.Where(x => x.Id != Matricula && !MatriculasSuplementarias.Any(s => s.Id == x.Id)))
            {
                MatriculasParaAgregar.Add(matricula);
            }
        }

        private void NotificarSuplementos()
        {
            OnPropertyChanged(nameof(Suplementos));
            OnPropertyChanged(nameof(Precio));
        }

        #endregion
    }
}
