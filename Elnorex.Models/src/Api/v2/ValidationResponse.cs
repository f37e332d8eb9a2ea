/*
 * Reports the outcome of one named check; the factories set Passed and, on failure, an error
 * message and id.
 */
namespace Elnorex.Models.Api.v2
{
    public class ValidationResponse
    {
        public ValidationResponse()
        {
        }

        public string Check { get; set; }
        public bool Passed { get; set; }
        public int ErrorId { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// A pass leaves ErrorId at 0 and ErrorMessage null.
        /// </summary>
        public static ValidationResponse PassedValidation(string check)
        {
            return new ValidationResponse { Passed = true, Check = check };
        }

        /// <summary>
        /// ErrorId defaults to 100 when the caller gives none.
        /// </summary>
        public static ValidationResponse FailedValidation(string check, string errorMessage, int errorId = 100)
        {
            return new ValidationResponse { Check = check, ErrorMessage = errorMessage, ErrorId = errorId, Passed = false };
        }
    }
}
