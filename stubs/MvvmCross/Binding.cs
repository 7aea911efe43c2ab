// Stand-in for MvvmCross's fluent binding description (MvvmCross.Binding.BindingContext): records
// what one binding connects; the platform's binding set creates these and applies them.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MvvmCross.Converters;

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
}
