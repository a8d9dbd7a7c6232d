using Pegasus.Griffin.Models;
using System;
using System.Collections.Generic;

namespace Pegasus.Griffin.ReglasValidacion
{
    /// <summary>
    /// Comprueba que un texto no esté vacío
    /// </summary>
    public class CampoNoNulo : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        public bool Check(string valor)
        {
            // Null, empty and whitespace-only text all fail this rule.
            if (valor == null) return false;

            string cadena = valor;
            return !string.IsNullOrEmpty(cadena) && !string.IsNullOrWhiteSpace(cadena);
        }
    }


    /// <summary>
    /// Comprueba que la contraseña se basa en unos criterios mínimos que la hacen segura
    /// </summary>
    public class ContrasenaSegura : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        public bool Check(string valor)
        {
            return Utils.ComprobarContrasena(valor);
        }
    }
    /// <summary>
    /// Comprueba que el formato de un texto sea un e-mail correcto
    /// </summary>
    public class FormatoEmail : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        public bool Check(string valor)
        {
            return Utils.ComprobarEmail(valor);
        }
    }

    /// <summary>
    /// Comprueba que el teléfono cumpla el estándar definido por el país.
    /// </summary>
    public class Telefono : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        public bool Check(string valor)
        {
            // Only the two known countries are checked. Any other country code rejects every phone
            // number.
            if (IdentificadorPais == Constantes.Espana.IdPais)
            {
                return Utils.EspanaComprobarTelefono(valor);
            }
            else if (IdentificadorPais == Constantes.Romania.IdPais)
            {
                return Utils.RomaniaComprobarTelefono(valor);
            }

            return false;
        }
    }

    /// <summary>
    /// Comprueba que el documento de identidad sea válido para el país.
    /// </summary>
    public class DocumentoIdentidad : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        public bool Check(string valor)
        {
            // Any exception, including a null valor hitting ToUpper, makes the rule fail instead
            // of throwing.
            try
            {
                if (IdentificadorPais == Constantes.Espana.IdPais)
                {
                    // The value passes if it matches any of these document formats. The first
                    // three are upper-cased before checking, while CNP and CUI get the raw text.
                    return Utils.DNICorrecto(valor.ToUpper()) ||
                           Utils.CIFCorrecto(valor.ToUpper()) ||
                           Utils.NIECorrecto(valor.ToUpper()) ||
                           Utils.CNPCorrecto(valor) ||
                           Utils.CUICorrecto(valor);
                }
                else if (IdentificadorPais == Constantes.Romania.IdPais)
                {
                    // Romania accepts exactly the same set of formats as Spain.
                    return Utils.DNICorrecto(valor.ToUpper()) ||
                           Utils.CIFCorrecto(valor.ToUpper()) ||
                           Utils.NIECorrecto(valor.ToUpper()) ||
                           Utils.CNPCorrecto(valor) ||
                           Utils.CUICorrecto(valor);
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Comprueba que el valor sea un identificador de plataforma
    /// </summary>
    public class PlataformaValida : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        public bool Check(string valor)
        {
            if (valor == null) return false;

            // The comparison is case-sensitive, so "and" or "ios" fail.
            return valor == "AND" || valor == "IOS";
        }
    }
    /// <summary>
    /// Comprueba que el valor sea un idioma disponible
    /// </summary>
    public class IdiomaValido : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        public bool Check(string valor)
        {
            // Exact, case-sensitive match against the available cultures. Null passes only if some
            // culture is null.
            foreach (var idioma in ModGlobal.IdiomasDisponibles)
            {
                if (valor == idioma.Cultura)
                    return true;
            }

            return false;
        }
    }


    /// <summary>
    /// Comprueba que la longitud de la cadena no supere el máximo indicado
    /// </summary>
    public class LongitudMax : IReglaValidacion<string>
    {
        private readonly int _max;

        public int IdentificadorPais { get; set; }

        public LongitudMax(int max)
        {
            _max = max;
        }

        public bool Check(string valor)
        {
            // Null or empty text fails even though its length is within the maximum.
            if (string.IsNullOrEmpty(valor)) return false;

            return (valor).Length <= _max;
        }
    }

    /// <summary>
    /// Comprueba que la longitud de la cadena alcance el mínimo indicado
    /// </summary>
    public class LongitudMin : IReglaValidacion<string>
    {
        private readonly int _min;

        public int IdentificadorPais { get; set; }

        public LongitudMin(int min)
        {
            _min = min;
        }

        public bool Check(string valor)
        {
            // Null or empty text fails even when _min is 0.
            if (string.IsNullOrEmpty(valor)) return false;

            return (valor).Length >= _min;
        }
    }

    /// <summary>
    /// Passes when the date is not earlier than the given past date. Seconds and smaller units are
    /// dropped from both before comparing.
    /// </summary>
    public class FechaFutura : IReglaValidacion<DateTime>
    {
        private readonly DateTime pastDate;

        public int IdentificadorPais { get; set; }

        public FechaFutura(DateTime past)
        {
            this.pastDate = past;
        }

        public bool Check(DateTime valor)
        {
            try
            {
                // Both dates are truncated to the minute, so 10:05:59 versus 10:05:00 counts as
                // equal and passes. Kind is not carried over, so Local and Utc values are compared
                // as plain clock times.
                var hoy = new DateTime(valor.Year, valor.Month, valor.Day, valor.Hour, valor.Minute, 0);
                var antes = new DateTime(this.pastDate.Year, this.pastDate.Month, this.pastDate.Day, this.pastDate.Hour, this.pastDate.Minute, 0);
                if (hoy < antes)
                    return false;
            }
            catch
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Passes for any date other than the given base. The base is usually a default or placeholder
    /// value.
    /// </summary>
    public class FechaInicializada : IReglaValidacion<DateTime>
    {
        private readonly DateTime baseTime;

        public int IdentificadorPais { get; set; }

        public FechaInicializada(DateTime Base)
        {
            this.baseTime = Base;
        }

        public bool Check(DateTime valor)
        {
            // Exact tick comparison, so a base with a different time of day does not match.
            return valor != baseTime;
        }
    }

    /// <summary>
    /// Comprueba que la lista no es nula
    /// </summary>
    public class ListaNoNula<T> : IReglaValidacion<List<T>>
    {

        public int IdentificadorPais { get; set; }

        /// <summary>
        /// An empty list passes; only null fails.
        /// </summary>
        public bool Check(List<T> valor)
        {
            if (valor == null) return false;

            return true;
        }
    }

    /// <summary>
    /// Comprueba que todos los enteros de la lista sean mayores que 0
    /// </summary>
    public class ListDeEnterosMayoresQueZero : IReglaValidacion<List<int>>
    {

        public int IdentificadorPais { get; set; }

        public bool Check(List<int> valor)
        {
            // An empty list passes. A null list throws instead of returning false.
            foreach (int item in valor)
            {
                if (item <= 0) return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Comprueba que todos los enteros de la lista sean mayores que 0
    /// </summary>
    public class ListDeLongsMayoresQueZero : IReglaValidacion<List<Int64>>
    {

        public int IdentificadorPais { get; set; }

        public bool Check(List<Int64> valor)
        {
            // An empty list passes. A null list throws.
            foreach (Int64 item in valor)
            {
                if (item <= 0) return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Comprueba que la lista no esté vacía
    /// </summary>
    public class ListaNoNulaNiVacia<T> : IReglaValidacion<List<T>>
    {

        public int IdentificadorPais { get; set; }

        public bool Check(List<T> valor)
        {
            if (valor == null) return false;
            if (valor.Count == 0) return false;

            return true;
        }
    }

    /// <summary>
    /// Comprueba que el entero sea mayor que 0
    /// </summary>
    public class EnteroMayorQueZero : IReglaValidacion<string>
    {
        public int IdentificadorPais { get; set; }

        /// <summary>
        /// A null value, text that is not a number or an out-of-range number such as
        /// "99999999999" fails the rule.
        /// </summary>
        public bool Check(string valor)
        {
            try
            {
                // Parses with the current culture, so signs or group separators follow its rules.
                int parsed = int.Parse(valor);
                return parsed > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Comprueba si el número es mayor que el pasado por constructor
    /// </summary>
    public class LongMayorQue : IReglaValidacion<Int64>
    {
        private readonly Int64 _minimo;

        public int IdentificadorPais { get; set; }

        public LongMayorQue(Int64 minimo)
        {
            _minimo = minimo;
        }

        public bool Check(Int64 valor)
        {
            return valor > _minimo;
        }


    }

    /// <summary>
    /// Comprueba si el número es mayor que el pasado por constructor
    /// </summary>
    public class EnteroMayorQue : IReglaValidacion<int>
    {
        private readonly int _minimo;

        public int IdentificadorPais { get; set; }

        public EnteroMayorQue(int minimo)
        {
            _minimo = minimo;
        }

        public bool Check(int valor)
        {
            return valor > _minimo;
        }
    }

    /// <summary>
    /// Comprueba si el número está dentro del rango pasado por constructor
    /// </summary>
    public class EnteroEnRango : IReglaValidacion<int>
    {
        private readonly int min;
        private readonly int max;

        public int IdentificadorPais { get; set; }

        public EnteroEnRango(int minimo, int maximo)
        {
            // Equal bounds are rejected, so the range always spans at least two values.
            if (minimo >= maximo)
                throw new ArgumentException("El mínimo debe ser inferior al máximo", "minimo");

            min = minimo;
            max = maximo;
        }

        public bool Check(int valor)
        {
            // Both bounds are inclusive: with 1 and 5, both 1 and 5 pass.
            return (valor >= min) && !(valor > max);
        }
    }

    /// <summary>
    /// Comprueba que la cadena está formada sólo por determinados tipos de carácter (por ejemplo, matricula o código postal)
    /// </summary>
    public class CaracteresPermitidos : IReglaValidacion<string>
    {
        private readonly List<char> _allowedChars;

        public int IdentificadorPais { get; set; }

        public CaracteresPermitidos(List<char> allowedChars)
        {
            _allowedChars = allowedChars;
        }

        public bool Check(string valor)
        {
            // An empty string passes. A null string throws.
            foreach (char car in valor)
            {
                // The match is case-sensitive; List.Contains scans the whole list for each
                // character.
                if (!_allowedChars.Contains(car))
                    return false;
            }

            return true;

        }
    }
}
