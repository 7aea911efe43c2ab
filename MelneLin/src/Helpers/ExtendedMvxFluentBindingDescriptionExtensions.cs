/*
 * Provides shortcuts for MvvmCross fluent bindings: binding a target to localized text, and using
 * an inline function as the value converter.
 */
using System;
using System.Linq.Expressions;
using MelneLin.Converters;
using MelneLin.ViewModels;

namespace MelneLin.Helpers
{
    public static class ExtendedMvxFluentBindingDescriptionExtensions
    {
        #region Public helpers
        /// <summary>
        /// Binds to the view model's TextProvider and passes key as the conversion parameter of
        /// TranslationsConverter. The PageViewModel constraint guarantees that TextProvider exists
        /// on the source.
        /// </summary>
        public static MvvmCross.Binding.BindingContext.MvxFluentBindingDescription<TTarget, TSource> ToTranslation<TTarget, TSource>(
            this MvvmCross.Binding.BindingContext.MvxFluentBindingDescription<TTarget, TSource> bindingDescription, string key)
            where TTarget : class
            where TSource : PageViewModel
        {
            return bindingDescription
                .To(vm => vm.TextProvider)
                .WithConversion<TranslationsConverter>(key);
        }

        /// <summary>
        /// Wraps expr in an AnyExpressionConverter, so a lambda from TBindingType to TResult serves
        /// as the binding's converter.
        /// </summary>
        public static MvvmCross.Binding.BindingContext.MvxFluentBindingDescription<TTarget, TSource> WithAnyConversion<TTarget, TSource, TBindingType, TResult>(
            this MvvmCross.Binding.BindingContext.MvxFluentBindingDescription<TTarget, TSource> bindingDescription, Func<TBindingType, TResult> expr)
            where TTarget : class
        {
            return bindingDescription.WithConversion(new AnyExpressionConverter<TBindingType, TResult>(expr));
        }
        #endregion
    }
}
