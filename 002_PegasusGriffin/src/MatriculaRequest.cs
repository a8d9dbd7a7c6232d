/*
 * Builds the request for a client plate. The plate number and the card id carry validation rules.
 * The four AssociatedEntity fields are serialized, but they get no rules and are not registered in
 * the inherited propiedadesValidables list. The wrappers are protected so that
 * EditarMatriculaRequest can reach them. GetFirstErrorCode turns the first failing field into a
 * user message.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ReglasValidacion;
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class MatriculaRequest : APIRequest
    {
        protected Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _numeroMatricula = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        protected Pegasus.Griffin.ReglasValidacion.ObjetoValidable<long> _tarjetaId = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<long>();
        protected Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _miembroEntidadAsociadaId = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        protected Pegasus.Griffin.ReglasValidacion.ObjetoValidable<int> _EntidadAsociadaId = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<int>();
        protected Pegasus.Griffin.ReglasValidacion.ObjetoValidable<bool> _miembroEntidadAsociada = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<bool>();
        protected Pegasus.Griffin.ReglasValidacion.ObjetoValidable<EEstadoMiembroEntidadAsociada> _estadoMiembroEntidadAsociada = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<EEstadoMiembroEntidadAsociada>();
        
        [JsonProperty(PropertyName = "ClientsPlateNumber")]
        public string NumeroMatricula
        {
            get { return _numeroMatricula.Valor; }
            set { _numeroMatricula.Valor = value; }
        }

        [JsonProperty(PropertyName = "ClientsCardId")]
        public long TarjetaId
        {
            get { return _tarjetaId.Valor; }
            set { _tarjetaId.Valor = value; }
        }

        [JsonProperty(PropertyName = "AssociatedEntityMemberId")]
        public string MiembroEntidadAsociadaId
        {
            get { return _miembroEntidadAsociadaId.Valor; }
            set { _miembroEntidadAsociadaId.Valor = value; }
        }

        [JsonProperty(PropertyName = "AssociatedEntityId")]
        public int EntidadAsociadaId
        {
            get { return _EntidadAsociadaId.Valor; }
            set { _EntidadAsociadaId.Valor = value; }
        }

        [JsonProperty(PropertyName = "AssociatedEntityMember")]
        public bool MiembroEntidadAsociada
        {
            get { return _miembroEntidadAsociada.Valor; }
            set { _miembroEntidadAsociada.Valor = value; }
        }

        [JsonProperty(PropertyName = "AssociatedEntityMemberStatusId")]
        public EEstadoMiembroEntidadAsociada EstadoMiembroEntidadAsociada
        {
            get { return _estadoMiembroEntidadAsociada.Valor; }
            set { _estadoMiembroEntidadAsociada.Valor = value; }
        }

        /// <summary>
        /// With no arguments, the plate number is empty and the card id is -1. Each value is set
        /// before its rules are attached and the wrapper is registered.
        /// </summary>
        public MatriculaRequest(string numeroMatricula = "", long tarjetaId = -1)
        {
            NumeroMatricula = numeroMatricula;
            _numeroMatricula.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _numeroMatricula.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.LongitudMin(5));
            propiedadesValidables.Add(_numeroMatricula);


            TarjetaId = tarjetaId;
            _tarjetaId.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.LongMayorQue(0));
            propiedadesValidables.Add(_tarjetaId);

            // These association defaults are false, empty text and -1. A derived constructor may
            // overwrite them afterwards, as EditarMatriculaRequest does.
            MiembroEntidadAsociada = false;
            MiembroEntidadAsociadaId = "";
            EntidadAsociadaId = -1;
        }

        /// <summary>
        /// Checks the fields in a fixed order and reports only the first failure: plate number
        /// first, then card id. If both pass, it still returns the generic ERROR_Campos, here with
        /// FIELD_EMPTY rather than FIELD_INCORRECT. The method is not virtual, so
        /// EditarMatriculaRequest inherits it unchanged, and a failing MatriculaId there falls to
        /// the generic branch.
        /// </summary>
        public ViewModelMessage GetFirstErrorCode()
        {
            if(!_numeroMatricula.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaMatricula, ResponseResults.FIELD_INCORRECT);
            }
            else if(!_tarjetaId.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaTarjeta, ResponseResults.FIELD_INCORRECT);
            }
            else
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);
            }
        }
    }
}
