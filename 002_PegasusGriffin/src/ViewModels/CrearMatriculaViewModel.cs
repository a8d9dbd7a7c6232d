using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.Entidades;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Creates a plate on one of the cards handed in by the calling page. Same form as
    /// EditarMatriculaViewModel, for a plate the server does not know yet.
    /// </summary>
    class CrearMatriculaViewModel : BaseViewModel
    {
        #region Propiedades

        private MatriculaRequest MatriculaRequest = new MatriculaRequest();

        public List<Tarjeta> Tarjetas { get; set; }

        /// <summary>
        /// Ordered by Name once InicializarDatos succeeds.
        /// </summary>
        public List<EntidadAsociada> EntidadesAsociadas { get; private set; } = new List<EntidadAsociada>();

        public string NumeroMatricula
        {
            get { return MatriculaRequest.NumeroMatricula; }
            set
            {
                MatriculaRequest.NumeroMatricula = value;
                OnPropertyChanged(nameof(NumeroMatricula));
            }
        }

        public long IdentificadorTarjeta
        {
            get { return MatriculaRequest.TarjetaId; }
            set
            {
                MatriculaRequest.TarjetaId = value;
                OnPropertyChanged(nameof(IdentificadorTarjeta));
            }
        }

        public string MiembroEntidadAsociada
        {
            get { return MatriculaRequest.MiembroEntidadAsociadaId; }
            set
            {
                MatriculaRequest.MiembroEntidadAsociadaId = value;
                OnPropertyChanged(nameof(MiembroEntidadAsociada));
            }
        }

        private int _entidadAsociada = -1;

        /// <summary>
        /// Holds an associated entity id, not a list index. A negative value stores 0 in the
        /// request, meaning no entity.
        /// </summary>
        public int EntidadAsociada
        {
            get { return _entidadAsociada; }
            set
            {
                _entidadAsociada = value;
                MatriculaRequest.EntidadAsociadaId = value > -1 ? value : 0;
                OnPropertyChanged(nameof(EntidadAsociada));
            }
        }

        private int _universidad = -1;

        /// <summary>
        /// Index of the entity picker; choosing a row selects that entity.
        /// </summary>
        public int Universidad
        {
            get { return _universidad; }
            set
            {
                _universidad = value;
                if (value >= 0 && value < EntidadesAsociadas.Count)
                    EntidadAsociada = EntidadesAsociadas[value].AssociatedEntityId;
                OnPropertyChanged(nameof(Universidad));
            }
        }

        private bool _esMiembroEntidadAsociada;

        /// <summary>
        /// Clearing membership also clears the chosen entity and member id.
        /// </summary>
        public bool EsMiembroEntidadAsociada
        {
            get { return _esMiembroEntidadAsociada; }
            set
            {
                _esMiembroEntidadAsociada = value;
                if (!value)
                {
                    EntidadAsociada = -1;
                    MiembroEntidadAsociada = null;
                }
                OnPropertyChanged(nameof(EsMiembroEntidadAsociada));
            }
        }

        /// <summary>
        /// A new plate has no verified or rejected membership yet; the page binds both labels.
        /// </summary>
        public bool MiembroEntidadAsociadaVerificado => false;

        public bool MiembroEntidadAsociadaRechazado => false;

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
            ApiResponse<List<EntidadAsociada>> response = await ApiServices.ObtenerEntidadesAsociadas();

            if (response.Success)
                EntidadesAsociadas = response.Data.OrderBy(x => x.Name).ToList();

            return new ViewModelMessage(response);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Ids not among the cards leave the request's card unchanged.
        /// </summary>
        public void SeleccionarTarjeta(long id)
        {
            if (Tarjetas.Any(x => x.Id == id))
                MatriculaRequest.TarjetaId = id;
        }

        /// <summary>
        /// Ids not in EntidadesAsociadas leave the request's entity unchanged.
        /// </summary>
        public void SeleccionarEntidadAsociada(int id)
        {
            if (EntidadesAsociadas.Any(x => x.AssociatedEntityId == id))
                MatriculaRequest.EntidadAsociadaId = id;
        }

        /// <summary>
        /// Same checks as editing: plate and card first, then member id and entity, then terms.
        /// </summary>
        public async Task<ViewModelMessage> CrearMatricula()
        {
            if (!MatriculaRequest.IsValid())
                return MatriculaRequest.GetFirstErrorCode();

            if (EsMiembroEntidadAsociada && (String.IsNullOrEmpty(MatriculaRequest.MiembroEntidadAsociadaId) || MatriculaRequest.EntidadAsociadaId <= 0))
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaEstudiante, ResponseResults.FIELD_INCORRECT);

            if (EsMiembroEntidadAsociada && !AceptarTerminos)
                return ViewModelMessage.ErrorMessage(Language.ERROR_Terminos, ResponseResults.FIELD_INCORRECT);

            MatriculaRequest.MiembroEntidadAsociada = EsMiembroEntidadAsociada;
            return new ViewModelMessage(await ApiServices.CrearMatricula(MatriculaRequest));
        }

        #endregion
    }
}
