// Stand-in for MvvmCross's fluent binding description (MvvmCross.Binding.BindingContext): records
// what one binding connects (For, To, WithConversion, the mode, a command parameter); the
// platform's binding set creates these and applies them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Input;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        public MvxFluentBindingDescription(TTarget target)
        {
            Target = target;
        }

        public TTarget Target { get; }

        /// <summary>
        /// The view's property the binding sets (null: the target's default property).
        /// </summary>
        public string TargetPath { get; set; }

        /// <summary>
        /// The dotted property path on the source (view model), e.g. "Item.Name".
        /// </summary>
        public string SourcePath { get; set; }

        public IMvxValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        /// <summary>
        /// OneWay(), TwoWay() or OneTime(); Default leaves it to the target.
        /// </summary>
        public MvxBindingMode Mode { get; set; }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPath)
        {
            TargetPath = targetPath;
            return this;
        }

        /// <summary>
        /// A property (<c>v => v.Text</c>) or a binding name method taking the target
        /// (<c>v => v.BindClick()</c>, which returns the name).
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
        {
            var body = targetProperty.Body is UnaryExpression { NodeType: ExpressionType.Convert } unary ? unary.Operand : targetProperty.Body;
            TargetPath = body is MethodCallExpression { Object: null, Arguments.Count: 1 } call && call.Arguments[0] is ParameterExpression
                ? (string)call.Method.Invoke(null, new object[] { Target })
                : GetPath(body);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneWay()
        {
            Mode = MvxBindingMode.OneWay;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> TwoWay()
        {
            Mode = MvxBindingMode.TwoWay;
            return this;
        }

        /// <summary>
        /// The bound command runs with this parameter; a parameterless delegate is called at each
        /// execution for the current one.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter) =>
            WithConversion(new CommandParameterConverter(), parameter);

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            SourcePath = GetPath(sourceProperty.Body);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TValueConverter>(object converterParameter = null)
            where TValueConverter : IMvxValueConverter, new() =>
            WithConversion(new TValueConverter(), converterParameter);

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            Converter = converter;
            ConverterParameter = converterParameter;
            return this;
        }

        /// <summary>
        /// The member chain of a lambda body: <c>x => x.A.B</c> gives "A.B"; <c>x => x</c> gives "".
        /// </summary>
        public static string GetPath(Expression body)
        {
            var names = new List<string>();
            while (true)
            {
                switch (body)
                {
                    case UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } unary:
                        body = unary.Operand;
                        continue;
                    case MemberExpression member:
                        names.Insert(0, member.Member.Name);
                        body = member.Expression;
                        continue;
                    case ParameterExpression _:
                        return string.Join(".", names);
                    default:
                        throw new ArgumentException($"Not a property path: {body}");
                }
            }
        }
    }

    /// <summary>
    /// Wraps a bound command so it runs with the converter parameter.
    /// </summary>
    internal sealed class CommandParameterConverter : MvxValueConverter<ICommand, ICommand>
    {
        protected override ICommand Convert(ICommand value, Type targetType, object parameter, CultureInfo culture) =>
            value == null ? null : new ParameterCommand(value, parameter);

        private sealed class ParameterCommand : ICommand
        {
            private readonly ICommand _command;
            private readonly object _parameter;

            public ParameterCommand(ICommand command, object parameter)
            {
                _command = command;
                _parameter = parameter;
            }

            public event EventHandler CanExecuteChanged
            {
                add => _command.CanExecuteChanged += value;
                remove => _command.CanExecuteChanged -= value;
            }

            public bool CanExecute(object parameter) => _command.CanExecute(_parameter);

            public void Execute(object parameter) => _command.Execute(_parameter);
        }
    }
}
