/*
 * Base for request objects whose validated fields register themselves in one shared list.
 * Validation and country changes are applied to each registered field in turn.
 */
using System.Collections.Generic;
using Pegasus.Griffin.ReglasValidacion;

namespace Pegasus.Griffin
{
    public abstract class APIRequest : IRequest
    {
        protected List<IObjetoValidable> propiedadesValidables = new List<IObjetoValidable>();

        public virtual bool IsValid()
        {
            var ret = true;
            foreach (var item in propiedadesValidables)
            {
                // The && short-circuits, so after the first invalid item EsValido is no longer
                // called on the rest. An empty list yields true.
                ret = ret && item.EsValido();
            }
            return ret;
        }

        public virtual void SetIdPais(int idPais)
        {
            foreach (var item in propiedadesValidables)
            {
                item.CambiarPais(idPais);
            }
        }
    }
}
