using Pegasus.Griffin.ReglasValidacion;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Request Interface with main behavior of each request
    /// </summary>
    public interface IRequest
    {
        /// <summary>
        /// Validates all properties
        /// </summary>
        /// <returns>True if all properties are valid, otherwise false</returns>
        bool IsValid();

        /// <summary>
        /// Sets id of country to current context
        /// </summary>
        /// <param name="idPais">ID of the country of current context</param>
        void SetIdPais(int idPais);
    }
}
