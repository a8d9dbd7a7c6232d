/*
 * Result carrying success, a text and a ResponseResults code, built from an ApiResponse or by two
 * factories.
 */
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.Models
{
    public class ViewModelMessage
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public ResponseResults Code { get; set; }

        public ViewModelMessage(){}

        /// <summary>
        /// Code comes from ResultEnum, so a Result value outside ResponseResults arrives as
        /// UNEXPECTED_ERROR.
        /// </summary>
        public ViewModelMessage(ApiResponse response)
        {
            this.Success = response.Success;
            this.Message = response.ResultMessage;
            this.Code = response.ResultEnum;
        }

        public static ViewModelMessage SuccessMessage(string message = null) => new ViewModelMessage
        {
            Success = true,
            Message = message,
            Code = ResponseResults.SUCCESS
        };

        /// <summary>
        /// Without an explicit code, the error is tagged SERVER_ERROR.
        /// </summary>
        public static ViewModelMessage ErrorMessage(string message, ResponseResults code = ResponseResults.SERVER_ERROR) => new ViewModelMessage()
        {
            Success = false,
            Message = message,
            Code = code
        };
    }
}
