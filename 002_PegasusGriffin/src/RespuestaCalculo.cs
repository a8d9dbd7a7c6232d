using System;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Resultado de la calculadora de parquímetros: hora de fin e importe
    /// </summary>
    public class RespuestaCalculo
    {
        public DateTime HoraFin { set; get; }
        public decimal Importe { set; get; }
    }
}
