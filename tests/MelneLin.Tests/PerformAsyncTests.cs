/*
 * Exercises PageViewModel.PerformAsync through a small subclass that exposes it. The subclass uses
 * a KeyTextProvider, so every shown message arrives as its translation key. Each error that the
 * page raises through ViewInteraction.RequestedFailure is added to a list. Every test builds an
 * action that fails with a chosen exception, then checks which handler ran and which messages, if
 * any, were collected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Definitions.Exceptions;
using Business.Definitions.Types;
using FluentValidation;
using FluentValidation.Results;
using MelneLin.Definitions;
using MelneLin.Definitions.Exceptions;
using MelneLin.ViewModels;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MelneLin.Tests
{
    /// <summary>
    /// PageViewModel.PerformAsync turns the failures of a handled action into handlers or messages.
    /// </summary>
    public class PerformAsyncTests
    {
        private sealed class Page : PageViewModel
        {
            public Page() : base(null, NullLogger.Instance)
            {
                // The expected strings below are bare keys, because this provider returns the key
                // itself as the text.
                TextProvider = new KeyTextProvider();
            }

            public Task Run(ViewModelHandledAction action) => PerformAsync(action);
        }

        private readonly Page _page = new Page();
        private readonly List<string> _errors = new List<string>();

        public PerformAsyncTests()
        {
            // Records every message the page asks the view to show; each test starts with an empty
            // list.
            _page.ViewInteraction.RequestedFailure += (_, e) => _errors.Add(e.Value.ErrorMessage);
        }

        /// <summary>
        /// The action returns a faulted task instead of throwing when it is called, so the failure
        /// only surfaces once PerformAsync awaits it.
        /// </summary>
        private static ViewModelHandledAction.Builder Throwing(Exception exception) =>
            new ViewModelHandledAction.Builder().SetAction(() => Task.FromException(exception));

        /// <summary>
        /// A HumanReadableException shows its own text, NoNetwork shows its own key, and
        /// ServerError falls back to the common business key. Any other exception shows the
        /// unknown-error key unless a common error message is set, in which case that message is
        /// shown instead.
        /// </summary>
        public static IEnumerable<object[]> Failures => new[]
        {
            new object[] { new HumanReadableException("Readable"), null, "Readable" },
            new object[] { new BusinessException(BusinessExceptionType.NoNetwork), null, "ViewModel.BusinessException.NoNetwork" },
            new object[] { new BusinessException(BusinessExceptionType.ServerError), null, "ViewModel.BusinessException.CommonError" },
            new object[] { new InvalidOperationException(), null, "ViewModel.Exception.UnknownError" },
            new object[] { new InvalidOperationException(), "Custom", "Custom" },
        };

        [Theory]
        [MemberData(nameof(Failures))]
        public async Task FailureShowsItsMessage(Exception exception, string commonErrorMessage, string shown)
        {
            await _page.Run(Throwing(exception).SetIsWithInteraction(true).SetCommonErrorMessage(commonErrorMessage).Build());

            // Each failure shows exactly one message.
            Assert.Equal(new[] { shown }, _errors);
        }

        [Fact]
        public async Task WithoutInteractionNothingIsShown()
        {
            // Interaction is never enabled on this builder, so the failure ends without any
            // message being shown.
            await _page.Run(Throwing(new InvalidOperationException()).Build());

            Assert.Empty(_errors);
        }

        [Fact]
        public async Task HandlerOfTheExactTypeReplacesTheMessage()
        {
            Exception handled = null;
            var exception = new TimeoutException();

            // A handler registered for the exact type receives the very same exception object, and
            // it suppresses the message.
            await _page.Run(Throwing(exception)
                .SetIsWithInteraction(true)
                .WithExceptionHandle<TimeoutException>(ex => { handled = ex; return Task.CompletedTask; })
                .Build());

            Assert.Same(exception, handled);
            Assert.Empty(_errors);
        }

        [Fact]
        public async Task CatchAllHandlerRunsAndTheMessageIsStillShown()
        {
            var handled = 0;

            // The untyped handler runs exactly once, and the generic message is shown as well.
            await _page.Run(Throwing(new InvalidOperationException())
                .SetIsWithInteraction(true)
                .WithExceptionHandle(_ => { handled++; return Task.CompletedTask; })
                .Build());

            Assert.Equal(1, handled);
            Assert.Equal(new[] { "ViewModel.Exception.UnknownError" }, _errors);
        }

        [Fact]
        public async Task ValidationFailureGoesToTheValidationInteraction()
        {
            IEnumerable<ValidationFailure> failures = null;
            _page.ValidationInteraction.RequestedFailure += (_, e) => failures = e.Value.ValidationResults;

            // A ValidationException passes its failures to ValidationInteraction and adds nothing
            // to the error list.
            await _page.Run(Throwing(new ValidationException(new[] { new ValidationFailure("Email", "blank") }))
                .SetIsWithInteraction(true)
                .Build());

            Assert.Equal("Email", Assert.Single(failures).PropertyName);
            Assert.Empty(_errors);
        }
    }
}
