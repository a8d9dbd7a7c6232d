/*
 * Extends MatriculaRequest with the id of an existing plate and lets the caller set the
 * AssociatedEntity fields, which the base constructor only fills with fixed defaults.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class EditarMatriculaRequest : MatriculaRequest
    {
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _matriculaId = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        
        /// <summary>
        /// The id is kept as its decimal text in a string wrapper, so the string rules CampoNoNulo
        /// and EnteroMayorQueZero apply to it. For example, 42 is stored as "42" and parsed back to
        /// 42 on read.
        /// </summary>
        [JsonProperty(PropertyName = "ClientsPlateId")]
        public long MatriculaId
        {
            get { return long.Parse(_matriculaId.Valor); }
            set { _matriculaId.Valor = value.ToString(); }
        }

        public EditarMatriculaRequest(
            string numeroMatricula = "", 
            long tarjetaId = -1, 
            long matriculaId = -1,
            bool miembroEntidadAsociada = false,
            int entidadAsociadaId = 0,
            string miembroEntidadAsociadaId = "",
            EEstadoMiembroEntidadAsociada estadoMiembroEntidadAsociada = EEstadoMiembroEntidadAsociada.NoVerificado)
            : base(numeroMatricula, tarjetaId)
        {
            MatriculaId = matriculaId;
            _matriculaId.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _matriculaId.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.EnteroMayorQueZero());

            // These assignments run after the base constructor and replace its defaults, so with
            // no arguments EntidadAsociadaId ends as 0 here rather than the base's -1.
            MiembroEntidadAsociada = miembroEntidadAsociada;
            EstadoMiembroEntidadAsociada = estadoMiembroEntidadAsociada;
            MiembroEntidadAsociadaId = miembroEntidadAsociadaId;
            EntidadAsociadaId = entidadAsociadaId;

            propiedadesValidables.Add(_matriculaId);
        }
        
    }
}
