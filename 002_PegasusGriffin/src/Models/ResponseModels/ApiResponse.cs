using System;

namespace Pegasus.Griffin.Models.ResponseModels
{
    /// <summary>
    /// Clase que define el objeto de respuesta de la Api
    /// </summary>
    public class ApiResponse
    {
        /// <summary>
        /// Propiedad que informa si la respuesta ha sido exitosa
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Propiedad que guarda el resultado recibido.
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// Returns the error as an enum.
        /// </summary>
        public ResponseResults ResultEnum
        {
            // Any Result that is not a defined enum member maps to UNEXPECTED_ERROR instead of an
            // undefined enum value.
            get
            {
                if (Enum.IsDefined(typeof(ResponseResults), Result))
                {
                    return (ResponseResults)Result;
                }

                return ResponseResults.UNEXPECTED_ERROR;
            }
        }

        public string ResultMessage { get; set; }

        /// <summary>
        /// A response built directly, or deserialized without Success, defaults to success.
        /// </summary>
        public ApiResponse()
        {
            this.Success = true;
        }

        public static ApiResponse SuccessfulResult(string message = null)
        {
            return new ApiResponse {
                Success = true,
                Result = (int)ResponseResults.SUCCESS,
                ResultMessage = message
            };
        }

        /// <summary>
        /// When no message is given, the enum member name is used as the message.
        /// </summary>
        public static ApiResponse ErrorResult(ResponseResults result, string message = null)
        {
            return new ApiResponse
            {
                Success = false,
                Result = (int)result,
                ResultMessage = message ?? result.ToString()
            };
        }
    }
}
