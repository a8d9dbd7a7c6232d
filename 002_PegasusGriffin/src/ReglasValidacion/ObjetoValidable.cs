/*
 * Pairs a value with its list of rules, so request classes can validate a field with one call.
 */
using Pegasus.Griffin.Models;
using System.Collections.Generic;

namespace Pegasus.Griffin.ReglasValidacion
{
    public class ObjetoValidable<T> : IObjetoValidable
    {
        /// <summary>
        /// Valor a comprobar
        /// </summary>
        public T Valor;

        /// <summary>
        /// Lista de condiciones que queremos comprobar
        /// </summary>
        public List<IReglaValidacion<T>> Validaciones;

        public ObjetoValidable()
        {
            Validaciones = new List<IReglaValidacion<T>>();
        }

        /// <summary>
        /// Every rule must pass, and an empty list gives true. After the first failure, &amp;&amp;
        /// skips calling Check on the remaining rules.
        /// </summary>
        public bool EsValido()
        {
            bool recorrido = true;
            foreach (var validacion in Validaciones)
            {
                recorrido = recorrido && validacion.Check(Valor);
            }

            return recorrido;
        }

        /// <summary>
        /// Sets the country id on every rule; country-dependent rules such as Telefono read it
        /// inside Check.
        /// </summary>
        public void CambiarPais(int codigo)
        {
            foreach (var validacion in Validaciones)
            {
                validacion.IdentificadorPais = codigo;
            }
        }
    }
}
