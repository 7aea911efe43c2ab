/*
 * Backs a generic info dialog whose type, title, message and button text come from the navigation
 * parameter. ButtonCommand first closes the dialog and then awaits the optional ButtonAction, so
 * any follow-up work runs after the dialog has been dismissed.
 */
using System;
using System.Threading.Tasks;
using MelneLin.Definitions.Interactions;
using MelneLin.Definitions.Types;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MelneLin.ViewModels.Common
{
    public class InfoDialogViewModel : PageViewModel<InfoDialogViewModel.NavParameter>
    {
        public InfoDialogViewModel(IMvxNavigationService navigationService, ILogger<InfoDialogViewModel> logger)
            : base(navigationService, logger)
        {
            ButtonCommand = new MvxAsyncCommand(async () =>
            {
                await NavigationService.Close(this);
                // ButtonAction is optional; when it is null, the button only closes the dialog.
                if (NavigationParameter.ButtonAction != null)
                {
                    await NavigationParameter.ButtonAction();
                }
            });
        }

        public IMvxAsyncCommand ButtonCommand { get; }

        public class NavParameter
        {
            /// <summary>
            /// Maps true to Success and false to Error through the InfoDialogType constructor.
            /// </summary>
            [Obsolete("Use ctor with InfoDialogType")]
            public NavParameter(bool isSuccess, string title, string message, string buttonText)
                : this(isSuccess ? InfoDialogType.Success : InfoDialogType.Error, title, message, buttonText)
            {
                // The chained constructor has already set these three properties to the same
                // values.
                Title = title;
                Message = message;
                ButtonText = buttonText;
            }

            /// <summary>
            /// ButtonAction is not part of this constructor and has to be set afterwards through
            /// its property.
            /// </summary>
            public NavParameter(InfoDialogType type, string title, string message, string buttonText)
            {
                Type = type;
                Title = title;
                Message = message;
                ButtonText = buttonText;
            }

            public InfoDialogType Type { get; }
            public string Title { get; }
            public string Message { get; }
            public string ButtonText { get; }
            public Func<Task> ButtonAction { get; set; }
        }
    }
}
