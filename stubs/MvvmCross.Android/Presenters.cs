// Stand-in for MvvmCross's Android view presenter as the Android head calls it
// (MvvmCross.Presenters, .Presenters.Attributes, MvvmCross.Platforms.Android.Presenters,
// .Presenters.Attributes): finds the view of a view model through the view lookup, reads its
// presentation attribute and runs the action registered for it: activities are started through
// the Android stand-in (Context.StartActivity) with an intent carrying the request, dialog fragments
// are shown on the top activity's fragment manager; Close finishes the activity or dismisses the
// dialog (the view then calls ViewDestroy); presentation hints go to their registered handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public abstract class MvxBasePresentationAttribute : Attribute
    {
        public Type ViewType { get; set; }

        public Type ViewModelType { get; set; }
    }
}

namespace MvvmCross.Presenters
{
    /// <summary>
    /// What a presenter does for one presentation attribute type.
    /// </summary>
    public class MvxPresentationAttributeAction
    {
        public Func<Type, MvxBasePresentationAttribute, MvxViewModelRequest, Task<bool>> ShowAction { get; set; }

        public Func<IMvxViewModel, MvxBasePresentationAttribute, Task<bool>> CloseAction { get; set; }
    }

    public static class MvxPresentationAttributeDictionaryExtensions
    {
        public static void Register<TMvxPresentationAttribute>(this IDictionary<Type, MvxPresentationAttributeAction> dictionary,
            Func<Type, TMvxPresentationAttribute, MvxViewModelRequest, Task<bool>> showAction,
            Func<IMvxViewModel, TMvxPresentationAttribute, Task<bool>> closeAction)
            where TMvxPresentationAttribute : MvxBasePresentationAttribute =>
            dictionary[typeof(TMvxPresentationAttribute)] = new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => showAction(view, (TMvxPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => closeAction(viewModel, (TMvxPresentationAttribute)attribute)
            };
    }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class MvxDialogFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        public bool Cancelable { get; set; } = true;

        public string Tag { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        private readonly IEnumerable<Assembly> _androidViewAssemblies;
        private readonly Dictionary<Type, Func<MvxPresentationHint, Task<bool>>> _hintHandlers = new Dictionary<Type, Func<MvxPresentationHint, Task<bool>>>();
        private IDictionary<Type, Type> _viewLookup;
        private bool _attributeTypesRegistered;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            _androidViewAssemblies = androidViewAssemblies;
        }

        public IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary { get; } =
            new Dictionary<Type, MvxPresentationAttributeAction>();

        /// <summary>
        /// The top activity (null when there is none, or it is not an AppCompat one).
        /// </summary>
        protected virtual AppCompatActivity CurrentActivity =>
            Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity as AppCompatActivity;

        protected virtual FragmentManager CurrentFragmentManager => CurrentActivity?.SupportFragmentManager;

        /// <summary>
        /// Activities start (and close) through the activity actions, dialog fragments through the
        /// dialog ones.
        /// </summary>
        public virtual void RegisterAttributeTypes()
        {
            AttributeTypesToActionsDictionary.Register<MvxActivityPresentationAttribute>(ShowActivity, CloseActivity);
            AttributeTypesToActionsDictionary.Register<MvxDialogFragmentPresentationAttribute>(ShowDialogFragment, CloseFragmentDialog);
        }

        public void AddPresentationHintHandler<THint>(Func<THint, Task<bool>> action) where THint : MvxPresentationHint =>
            _hintHandlers[typeof(THint)] = hint => action((THint)hint);

        public virtual async Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request.ViewModelType);
            // When the view lookup has no view for the view model, this stub logs and returns
            // false. MvvmCross's views container throws a KeyNotFoundException for a view model
            // with no registered view.
            if (viewType == null)
                return false;

            var attribute = GetPresentationAttribute(viewType, request.ViewModelType);
            var action = GetAction(attribute);
            // An attribute type with no registered action only logs and gives false here.
            // MvvmCross's attribute presenter throws a KeyNotFoundException saying the type is not
            // configured in the presenter dictionary.
            if (action == null)
            {
                Log($"No presentation action for {attribute.GetType().Name} ({viewType.Name})");
                return false;
            }

            return await action.ShowAction(viewType, attribute, request);
        }

        public virtual async Task<bool> Close(IMvxViewModel viewModel)
        {
            var viewType = GetViewType(viewModel.GetType());
            if (viewType == null)
                return false;

            var attribute = GetPresentationAttribute(viewType, viewModel.GetType());
            var action = GetAction(attribute);
            return action != null && await action.CloseAction(viewModel, attribute);
        }

        public virtual async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            for (var type = hint.GetType(); type != null; type = type.BaseType)
            {
                if (_hintHandlers.TryGetValue(type, out var handler))
                    return await handler(hint);
            }

            return false;
        }

        /// <summary>
        /// Starts the view's activity with an intent that carries the request.
        /// </summary>
        protected virtual Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var intent = CreateIntentForRequest(request);
            var activity = CurrentActivity;
            if (activity != null)
            {
                activity.StartActivity(intent);
            }
            else
            {
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// An intent for the request's view; the started activity takes its view model from the
        /// request.
        /// </summary>
        protected Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request.ViewModelType)
                           ?? throw new InvalidOperationException($"No view for {request.ViewModelType?.FullName}");
            var intent = new Intent(Application.Context, viewType);
            intent.PutExtra(MvxViewModelRequests.ExtraKey, MvxViewModelRequests.Add(request));
            return intent;
        }

        /// <summary>
        /// Finishes the live activity showing the view model.
        /// </summary>
        protected virtual Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
        {
            var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.MvxAndroidCurrentTopActivity>().Activities
                .LastOrDefault(a => a is IMvxAndroidView view && ReferenceEquals(view.ViewModel, viewModel) && !a.IsFinishing);
            if (activity == null)
                return Task.FromResult(false);

            activity.Finish();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Shows the dialog fragment, with the request's view model, on the top activity.
        /// </summary>
        protected virtual Task<bool> ShowDialogFragment(Type view, MvxDialogFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var fragmentManager = CurrentFragmentManager;
            if (fragmentManager == null)
            {
                Log($"No activity to show {view.Name} on");
                return Task.FromResult(false);
            }

            var fragment = CreateFragment(fragmentManager, attribute, view);
            fragment.LoadViewModelFrom(request, null);

            var dialogFragment = (DialogFragment)fragment;
            dialogFragment.Cancelable = attribute.Cancelable;
            dialogFragment.Show(fragmentManager, attribute.Tag ?? view.FragmentJavaName());
            return Task.FromResult(true);
        }

        protected virtual Task<bool> CloseFragmentDialog(IMvxViewModel viewModel, MvxDialogFragmentPresentationAttribute attribute)
        {
            var dialog = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.MvxAndroidCurrentTopActivity>().Activities
                .OfType<FragmentActivity>()
                .SelectMany(a => a.SupportFragmentManager.Fragments)
                .OfType<DialogFragment>()
                .LastOrDefault(f => f is IMvxFragmentView view && ReferenceEquals(view.ViewModel, viewModel));
            if (dialog == null)
                return Task.FromResult(false);

            dialog.DismissAllowingStateLoss();
            return Task.FromResult(true);
        }

        protected virtual IMvxFragmentView CreateFragment(FragmentManager fragmentManager, MvxBasePresentationAttribute attribute, Type fragmentType) =>
            (IMvxFragmentView)Activator.CreateInstance(fragmentType);

        /// <summary>
        /// The view registered for the view model type by the view lookup builder.
        /// </summary>
        protected virtual Type GetViewType(Type viewModelType)
        {
            _viewLookup ??= Mvx.IoCProvider.Resolve<IMvxTypeToTypeLookupBuilder>().Build(_androidViewAssemblies);
            if (viewModelType != null && _viewLookup.TryGetValue(viewModelType, out var viewType))
                return viewType;

            Log($"No view for {viewModelType?.FullName}");
            return null;
        }

        /// <summary>
        /// The view's own presentation attribute; without one an activity presentation for an
        /// activity, a dialog presentation for a dialog fragment.
        /// </summary>
        protected virtual MvxBasePresentationAttribute GetPresentationAttribute(Type viewType, Type viewModelType)
        {
            var attribute = viewType.GetCustomAttributes<MvxBasePresentationAttribute>(true).FirstOrDefault()
                            ?? (typeof(DialogFragment).IsAssignableFrom(viewType)
                                ? new MvxDialogFragmentPresentationAttribute()
                                : new MvxActivityPresentationAttribute());
            attribute.ViewType = viewType;
            attribute.ViewModelType = viewModelType;
            return attribute;
        }

        private MvxPresentationAttributeAction GetAction(MvxBasePresentationAttribute attribute)
        {
            // Here the built-in activity and dialog actions are registered only at the first Show
            // or Close. Any entry added to AttributeTypesToActionsDictionary before then for those
            // two attribute types is overwritten. MvvmCross instead calls RegisterAttributeTypes
            // when the dictionary is first read, so entries added after that survive.
            if (!_attributeTypesRegistered)
            {
                _attributeTypesRegistered = true;
                RegisterAttributeTypes();
            }

            for (var type = attribute.GetType(); type != null; type = type.BaseType)
            {
                if (AttributeTypesToActionsDictionary.TryGetValue(type, out var action))
                    return action;
            }

            return null;
        }

        private static void Log(string message)
        {
            if (Mvx.IoCProvider.TryResolve<ILoggerFactory>(out var factory))
                factory.CreateLogger("MvvmCross.Presenter").LogWarning(message);
        }
    }
}
