/*
 * One validation rule over values of T, tied to a country identifier.
 */
namespace Pegasus.Griffin.ReglasValidacion
{
    public interface IReglaValidacion<T>
    {
        int IdentificadorPais { get; set; }
        bool Check(T valor);
    }
}
