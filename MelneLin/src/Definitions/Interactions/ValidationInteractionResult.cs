/*
 * Interaction result carrying FluentValidation failures. It defaults to failure, and
 * ValidationResults stays null until assigned.
 */
using System.Collections.Generic;
using FluentValidation.Results;

namespace MelneLin.Definitions.Interactions
{
    public class ValidationInteractionResult : BaseInteractionResult
    {
        public ValidationInteractionResult(bool isSuccess = false) : base(isSuccess)
        {
        }

        public IEnumerable<ValidationFailure> ValidationResults {get; set;}
    }
}
