namespace Pegasus.Griffin
{
    /// <summary>
    /// Cada codigo que se envia a la plataforma es especifico para cada preferencia
    /// </summary>
    public enum Preferencias
    {
        Entrada = 1,

        Salida = 2,

        Publicidad = 3,

        FinParquimetro = 4,

        Multa = 5, 

        PorEmail = 6,

        InicioCarga = 7,

        FinCarga = 8,

        ErrorCarga = 9,

        TarjetaCaducada = 10,

        ErrorRenovacion = 11,

        /// <summary>
        /// Each code goes to the platform as is; never renumber an existing entry.
        /// </summary>
        ErrorMiembroEntidadAsociada = 12
    }
}
