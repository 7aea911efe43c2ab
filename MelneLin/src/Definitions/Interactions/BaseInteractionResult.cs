/*
 * Result object for interactions: a success flag fixed at construction, plus optional error and
 * success text set afterwards.
 */
namespace MelneLin.Definitions.Interactions
{
    public class BaseInteractionResult
    {
        public BaseInteractionResult(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public bool IsSuccess { get; }
        public string ErrorMessage { get; set; }
        public string SuccessMessage { get; set; }
    }
}
