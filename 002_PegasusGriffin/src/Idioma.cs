using System;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Representa un idioma
    /// </summary>
    public class Idioma
    {
        /// <summary>
        /// Código que define al país
        /// </summary>
        public string Cultura { get; set; }
        /// <summary>
        /// Nombre del país
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// Constructor base que define el idioma
        /// </summary>
        /// <param name="nombre">Nombre del país</param>
        /// <param name="cultura">Código del país</param>
        public Idioma(string nombre, string cultura)
        {
            // The display name is also what ToString returns, so pickers bound to a list of Idioma
            // show it.
            Nombre = nombre;
            Cultura = cultura;
        }

        public override string ToString()
        {
            return Nombre;
        }

        /// <summary>
        /// Función para formatear las fechas según el idioma y país
        /// </summary>
        /// <param name="date">Fecha a formatear</param>
        /// <param name="options">Opciones del formato</param>
        /// <returns>String con la fecha formateada</returns>
        public string FormatearFecha(DateTime date, DateTimeFormatOptions options)
        {
            // All formats use the thread's current culture, not Cultura; the sample outputs in the
            // comments depend on that culture.
            switch (options)
            {
                case DateTimeFormatOptions.Full:
                    return date.ToString("G"); //10/11/2008 21:15:07)
                   
                case DateTimeFormatOptions.DateOnly:
                    return date.ToShortDateString(); //10/11/2008

                case DateTimeFormatOptions.TimeOnly:
                    return date.ToLongTimeString(); //21:15:07

                case DateTimeFormatOptions.FullWithoutSeconds:
                    return date.ToString("g"); //10/11/2008 21:15

                case DateTimeFormatOptions.DateWithDay:
                    return date.ToLongDateString(); //Tuesday, 10 November 2008

                case DateTimeFormatOptions.FullWithDay:
                    return date.ToString("F"); //Tuesday, 10 November 2008 21:15:07

                // Any value not listed falls back to the short date, the same as DateOnly.
                default:
                    return date.ToShortDateString();
            }
        }
    }
}
