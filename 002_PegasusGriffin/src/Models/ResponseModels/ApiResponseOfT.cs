/*
 * Adds a typed Data payload to ApiResponse, with factories that fill Data on success or leave it
 * default on error.
 */
namespace Pegasus.Griffin.Models.ResponseModels
{
    public class ApiResponse<T> : ApiResponse
    {
        public T Data { get; set; }

        public ApiResponse()
        {
        }

        /// <summary>
        /// On success ResultMessage is an empty string, not null.
        /// </summary>
        public static ApiResponse<T> SuccessfulResult(T data)
        {
            return new ApiResponse<T>()
            {
                Success = true,
                Data = data,
                Result = (int)ResponseResults.SUCCESS,
                ResultMessage = ""
            };
        }

        /// <summary>
        /// new hides the base factory so this one returns ApiResponse&lt;T&gt;. A null message
        /// falls back to the enum name.
        /// </summary>
        public new static ApiResponse<T> ErrorResult(ResponseResults result, string message = null)
        {
            return new ApiResponse<T>()
            {
                Data = default(T),
                Success = false,
                Result = (int)result,
                ResultMessage = message ?? result.ToString()
            };
        }
    }
}
