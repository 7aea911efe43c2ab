/*
 * Adds form validation feedback to the base activity. In OnCreate the view model's
 * ValidationInteraction is bound one way to this activity, and the setter registers handlers
 * through SetInteraction. On failure, each validation result is matched by property name against
 * FormInputs, and the matching text input layouts are marked as errors. The other handler clears
 * the error state of every input layout in the form. Subclasses fill FormInputs to connect view
 * model properties to their views.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using MelneLin.Android.Helpers;
using MelneLin.Android.Views.UiControls;
using MelneLin.Definitions.Interactions;
using MelneLin.Helpers;
using MelneLin.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace MelneLin.Android.Activities
{
    public abstract class FormActivity<TViewModel> : BaseActivity<TViewModel>
        where TViewModel : PageViewModel
    {
        private IExtendedInteraction<ValidationInteractionResult> _validationInteraction;
        
        public IExtendedInteraction<ValidationInteractionResult> ValidationInteraction
        {
            get => _validationInteraction;
            // Null is passed as the third argument. The failure handler comes next, and the last
            // lambda resets the error flag on every ExtendedTextInputLayout in FormInputs.
            set => this.SetInteraction(
                ref _validationInteraction, 
                value, 
                null,
                OnValidationInteractionFailure,
                (_, _) =>
                {
                    if (FormInputs?.Any() != true)
                    {
                        return;
                    }

                    FormInputs.ForEach(x =>
                    {
                        if (x.Value is ExtendedTextInputLayout layout)
                        {
                            layout.IsError = false;
                        }
                    });
                });
        }
        /// <summary>
        /// Keys must equal the PropertyName values of the validation results; only
        /// ExtendedTextInputLayout values have their error state changed, and other views are
        /// ignored.
        /// </summary>
        protected IReadOnlyDictionary<string, View> FormInputs { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            var set = CreateBindingSet();
            
            // One way, so a new interaction from the view model reaches the setter, but nothing
            // flows back.
            set.Bind(this)
                .For(x => x.ValidationInteraction)
                .To(vm => vm.ValidationInteraction)
                .OneWay();

            set.Apply();
        }

        protected virtual void OnValidationInteractionFailure(
            object sender, 
            MvxValueEventArgs<ValidationInteractionResult> e)
        {
            if (FormInputs?.Any() != true)
            {
                return;
            }
            
            // Only sets errors and never clears them. E.g. a result for "Email" with FormInputs
            // {"Email": layout} sets layout.IsError to true, and results whose name has no key are
            // skipped.
            e.Value.ValidationResults.ForEach(x =>
            {
                if (!FormInputs.TryGetValue(x.PropertyName, out var view))
                {
                    return;
                }

                if (view is ExtendedTextInputLayout layout)
                {
                    layout.IsError = true;
                }
            });
        }
    }
}
