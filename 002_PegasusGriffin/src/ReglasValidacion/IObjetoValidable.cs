/*
 * Contract for a value that validates itself and can switch country.
 */
namespace Pegasus.Griffin.ReglasValidacion
{
    public interface IObjetoValidable
    {
        bool EsValido();
        
        void CambiarPais(int codigo);
    }
}
