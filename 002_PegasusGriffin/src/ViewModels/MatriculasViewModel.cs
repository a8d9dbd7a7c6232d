using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Lists the client's plates, each with the number of the card it is charged to. The cards are
    /// kept too, for the plate creation page.
    /// </summary>
    class MatriculasViewModel : BaseViewModel
    {
        #region Propiedades

        public List<Matricula> MatriculasCliente = new List<Matricula>();

        public List<Tarjeta> Tarjetas = new List<Tarjeta>();

        #endregion

        #region Overrides

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            return await ActualizarTabla();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Cards load first, because the plates take their card number from them. On a failure
        /// both lists keep their previous contents.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarTabla()
        {
            ApiResponse<List<Tarjeta>> tarjetasResponse = await ApiServices.ObtenerTarjetas();
            if (!tarjetasResponse.Success)
                return new ViewModelMessage(tarjetasResponse);

            ApiResponse<List<Matricula>> matriculasResponse = await ApiServices.ObtenerMatriculas();
            if (matriculasResponse.Success)
            {
                foreach (Matricula matricula in matriculasResponse.Data)
                {
                    matricula.Tarjeta = tarjetasResponse.Data.FirstOrDefault(x => x.Id == matricula.IdTarjeta)?.Numero;
                }
                Tarjetas = tarjetasResponse.Data;
                MatriculasCliente = matriculasResponse.Data;
            }

            return new ViewModelMessage(matriculasResponse);
        }

        /// <summary>
        /// The plate leaves the list only when the server deleted it.
        /// </summary>
        public async Task<ViewModelMessage> EliminarMatricula(long id)
        {
            ApiResponse response = await ApiServices.EliminarMatricula(id);

            if (response.Success)
                MatriculasCliente.RemoveAll(x => x.Id == id);

            return new ViewModelMessage(response);
        }

        #endregion
    }
}
