using System;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Formatos estándar para mostrar las fechas
    /// </summary>
    public enum DateTimeFormatOptions
    {
        Full,
        DateOnly,
        TimeOnly,
        FullWithoutSeconds,

        DateWithDay,

        FullWithDay
    }
}
