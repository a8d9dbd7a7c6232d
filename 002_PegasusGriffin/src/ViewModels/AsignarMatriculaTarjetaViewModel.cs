using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Offers the client's plates for moving to a card that was just added. Each ticked plate is
    /// updated on its own, so the move can succeed for some plates and fail for others.
    /// </summary>
    class AsignarMatriculaTarjetaViewModel : BaseViewModel
    {
        #region Propiedades

        public List<Matricula> MatriculasCliente;

        private string _numeroTarjeta;

        /// <summary>
        /// Last digits of the new card, shown in the heading.
        /// </summary>
        public string NumeroTarjeta
        {
            get { return _numeroTarjeta; }
            set
            {
                _numeroTarjeta = value;
                OnPropertyChanged(nameof(NumeroTarjeta));
                OnPropertyChanged(nameof(TextoTarjeta));
            }
        }

        public string TextoTarjeta => $"{Language.Mensaje_AsignarMatriculasTarjeta} **** **** **** {NumeroTarjeta}";

        public string TextoNo => Language.No.ToUpper();

        public string TextoSi => Language.Tarjetas_SiAsignar.ToUpper();

        #endregion

        #region Overrides

        /// <summary>
        /// Each plate gets the number of its current card from the card list.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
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
                MatriculasCliente = matriculasResponse.Data;
            }

            return new ViewModelMessage(matriculasResponse);
        }

        #endregion

        #region Functions

        /// <summary>
        /// The reply's message tells how many of the ticked plates were moved: none ticked, all,
        /// some, or none moved. It fails only when no ticked plate could be moved.
        /// </summary>
        public async Task<ApiResponse> AsignarMatriculas(long idTarjeta)
        {
            List<Matricula> seleccionadas = MatriculasCliente.Where(x => x.AsignarANuevaTarjeta).ToList();

            if (seleccionadas.Count == 0)
                return ApiResponse.SuccessfulResult(Language.Mensaje_MatriculaTarjetasCero);

            int asignadas = 0;
            ApiResponse ultimoError = null;

            foreach (Matricula matricula in seleccionadas)
            {
                EditarMatriculaRequest request = new EditarMatriculaRequest(matricula.NumeroMatricula, idTarjeta, matricula.Id,
                    matricula.MiembroEntidadAsociada, matricula.EntidadAsociadaId, matricula.MiembroEntidadAsociadaId,
                    matricula.EstadoMiembroEntidadAsociada);

                ApiResponse response = await ApiServices.ActualizarMatricula(request);
                if (response.Success)
                    asignadas++;
                else
                    ultimoError = response;
            }

            if (asignadas == seleccionadas.Count)
                return ApiResponse.SuccessfulResult(Language.Mensaje_MatriculaTarjetasCorrecto);
            if (asignadas > 0)
                return ApiResponse.SuccessfulResult(Language.Mensaje_MatriculaTarjetasParcial);

            return ApiResponse.ErrorResult(ultimoError.ResultEnum, Language.Mensaje_MatriculaTarjetasError);
        }

        #endregion
    }
}
