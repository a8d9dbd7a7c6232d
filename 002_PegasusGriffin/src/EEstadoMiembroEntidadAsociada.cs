/*
 * Three states: not verified (the default, value 0), verified, rejected.
 */
namespace Pegasus.Griffin
{
    public enum EEstadoMiembroEntidadAsociada
    {
        NoVerificado,
        Verificado, 
        Rechazado
    }
}
