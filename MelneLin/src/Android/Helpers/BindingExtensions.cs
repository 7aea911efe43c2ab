using System;
using System.Linq.Expressions;
using Android.Views;
using Android.Widget;
using MelneLin.Android.Activities;
using MelneLin.Definitions.Types;
using MelneLin.Helpers;
using MelneLin.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace MelneLin.Android.Helpers
{
    /// <summary>
    /// Single bindings from an activity's views to its view model, each applied on its own.
    /// </summary>
    public static class BindingExtensions
    {
        /// <summary>
        /// Binds the support block of the layout: the help and idea cards run their commands with
        /// SupportType.Help and SupportType.Idea, and their titles show the translations.
        /// </summary>
        public static void AddSupportLayoutBindings<TActivity, TViewModel>(
            this TActivity activity,
            Expression<Func<TViewModel, object>> helpCommand,
            Expression<Func<TViewModel, object>> ideaCommand)
            where TActivity : BaseActivity<TViewModel>
            where TViewModel : PageViewModel
        {
            var set = activity.CreateBindingSet<TActivity, TViewModel>();

            set.Bind(activity.FindViewById<View>(Resource.Id.support_help))
                .For(x => x.BindClick())
                .To(helpCommand)
                .CommandParameter(SupportType.Help);

            set.Bind(activity.FindViewById<View>(Resource.Id.support_idea))
                .For(x => x.BindClick())
                .To(ideaCommand)
                .CommandParameter(SupportType.Idea);

            set.Bind(activity.FindViewById<TextView>(Resource.Id.support_help_title))
                .For(x => x.Text)
                .ToTranslation("SupportBlock.Help.Title");

            set.Bind(activity.FindViewById<TextView>(Resource.Id.support_idea_title))
                .For(x => x.Text)
                .ToTranslation("SupportBlock.Idea.Title");

            set.Apply();
        }

        public static void AddSupportLayoutBindings<TViewModel>(
            this BaseActivity<TViewModel> activity,
            Expression<Func<TViewModel, object>> helpCommand,
            Expression<Func<TViewModel, object>> ideaCommand)
            where TViewModel : PageViewModel =>
            activity.AddSupportLayoutBindings<BaseActivity<TViewModel>, TViewModel>(helpCommand, ideaCommand);

        /// <summary>
        /// Binds a target property to a view model property, from the view model only.
        /// </summary>
        public static void AddOneWayBinding<TViewModel, TTarget>(
            this BaseActivity<TViewModel> activity,
            TTarget target,
            Expression<Func<TTarget, object>> targetProperty,
            Expression<Func<TViewModel, object>> sourceProperty)
            where TViewModel : PageViewModel
            where TTarget : class
        {
            var set = activity.CreateBindingSet<BaseActivity<TViewModel>, TViewModel>();

            set.Bind(target).For(targetProperty).To(sourceProperty).OneWay();

            set.Apply();
        }

        /// <summary>
        /// Runs a view model command when the view is clicked.
        /// </summary>
        public static void BindClick<TViewModel>(
            this BaseActivity<TViewModel> activity,
            View view,
            Expression<Func<TViewModel, object>> command)
            where TViewModel : PageViewModel
        {
            var set = activity.CreateBindingSet<BaseActivity<TViewModel>, TViewModel>();

            set.Bind(view).For(x => x.BindClick()).To(command);

            set.Apply();
        }

        /// <summary>
        /// Shows the view while the view model value is true. The binding is applied once the
        /// caller's turn of the UI loop ends, so a conversion added to the returned description
        /// still takes part.
        /// </summary>
        public static MvxFluentBindingDescription<TView, TViewModel> BindVisible<TViewModel, TView>(
            this BaseActivity<TViewModel> activity,
            TView view,
            Expression<Func<TViewModel, object>> source)
            where TViewModel : PageViewModel
            where TView : View
        {
            var set = activity.CreateBindingSet<BaseActivity<TViewModel>, TViewModel>();
            var description = set.Bind(view).For(x => x.BindVisible()).To(source);

            view.Post(set.Apply);

            return description;
        }
    }
}
