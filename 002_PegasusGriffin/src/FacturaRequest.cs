/*
 * Turns a list of Compra objects into the list of their ids, sent as TicketsIds and held in a
 * validated wrapper that is registered in the inherited propiedadesValidables list.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.ReglasValidacion;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class FacturaRequest : APIRequest
    {
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<List<long>> _compras = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<List<long>>();

        [JsonProperty(PropertyName = "TicketsIds")]
        public List<long> Compras
        {
            get { return _compras.Valor; }
            set { _compras.Valor = value; }
        }
        public FacturaRequest(List<Compra> compras = null)
        {
            // A fresh list is assigned before the loop, so a null argument leaves an empty list.
            // With purchases whose ids are 5, 8 and 9, the list becomes [5, 8, 9].
            Compras = new List<long>();
            if (compras != null)
            {
                foreach (Compra c in compras)
                {
                    Compras.Add(c.Id);
                }
            }

            _compras.Validaciones.Add(new ListaNoNulaNiVacia<long>());

            propiedadesValidables.Add(_compras);
        }
    }
}
