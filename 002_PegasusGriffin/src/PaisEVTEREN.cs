/*
 * Holds per-country settings: display name, currency symbols, default language, two connection
 * strings, image, card validation amount, default map position and a flag to turn off parking
 * meters. The two FormatearImporte overloads render an amount with two decimals and pick the
 * singular or plural currency symbol.
 */
using Xamarin.Forms.Maps;

namespace Pegasus.Griffin
{
    public class PaisEVTEREN
    {
        public string Nombre { get; set; }
        public string Moneda { get; set; }
        public string SimboloMoneda { get; set; }
        public string SimboloMonedaPlural { get; set; }
        public Idioma IdiomaDefecto { get; set; }
        public int IdPais { get; set; }
        public string ConnectionString { get; set; }
        public string ConnectionStringWeb { get; set; }
        public string Imagen { get; set; }
        public decimal ImporteValidacionTarjeta { get; set; }
        public Position PosicionMapsDefecto { get; set; }
        public bool DesactivarParquimetros { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: desactivarParquimetros comes before
        /// posicionMapsDefecto, and connectionStringWeb is taken eighth but assigned last.
        /// </summary>
        public PaisEVTEREN(string nombre, string moneda, string simboloMoneda, string simboloMonedaPlural, Idioma idiomaDefecto, int idPais,  string connectionString, string connectionStringWeb, string imagen, decimal importeValidacionTarjeta, bool desactivarParquimetros, Position posicionMapsDefecto)
        {
            Nombre = nombre;
            Moneda = moneda;
            SimboloMoneda = simboloMoneda;
            SimboloMonedaPlural = simboloMonedaPlural;
            IdiomaDefecto = idiomaDefecto;
            IdPais = idPais;
            ConnectionString = connectionString;
            Imagen = imagen;
            ImporteValidacionTarjeta = importeValidacionTarjeta;
            DesactivarParquimetros = desactivarParquimetros;
            PosicionMapsDefecto = posicionMapsDefecto;
            ConnectionStringWeb = connectionStringWeb;
        }

        public string FormatearImporte(decimal importe)
        {
            // The singular symbol is used only when the amount equals exactly 1. For example, 1
            // gives "1.00" plus SimboloMoneda, while 2.5 or 0 take SimboloMonedaPlural. The
            // decimal separator follows the current culture.
            var simbolo = importe == 1 ? SimboloMoneda : SimboloMonedaPlural;
            return $"{importe:0.00} {simbolo}";
        }

        public string FormatearImporte(double importe)
        {
            // Same rule for doubles. 0.999 prints as "1.00" yet takes the plural symbol, because
            // the comparison uses the unrounded value.
            var simbolo = importe == 1 ? SimboloMoneda : SimboloMonedaPlural;
            return $"{importe:0.00} {simbolo}";
        }
    }
}
