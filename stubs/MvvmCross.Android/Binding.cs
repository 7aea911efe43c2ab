// Stand-in for MvvmCross's data binding as the Android head calls it (MvvmCross.Binding,
// MvvmCross.Binding.BindingContext/Bindings/Extensions, MvvmCross.Platforms.Android.Binding,
// .Binding.BindingContext, .Binding.Target, .WeakSubscription; the fluent description itself is in
// the MvvmCross stand-in): fluent binding sets whose bindings
// move values from the view model (property paths watched through PropertyChanged, through
// converters) to view properties or named target bindings, and back for two-way targets; binding
// contexts with DelayBind; the target binding base classes and the custom target binding registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using Android.Widget;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Binding
{
    /// <summary>
    /// Errors of the binding layer go to the app's logger (when one is registered); bindings never
    /// throw into the view.
    /// </summary>
    internal static class MvxBindingLog
    {
        public static void Warning(string message, Exception exception = null)
        {
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<ILoggerFactory>(out var factory))
                factory.CreateLogger("MvvmCross.Binding").LogWarning(exception, message);
            else
                System.Diagnostics.Debug.WriteLine("MvvmCross.Binding: " + message + " " + exception);
        }
    }

    /// <summary>
    /// Value conversions between the view model's and the view's property types.
    /// </summary>
    internal static class MvxValueCoercion
    {
        public static object Coerce(object value, Type type)
        {
            if (type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;

            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;

            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            if (value is string text && underlying.IsAssignableFrom(typeof(Java.Lang.String)))
                return new Java.Lang.String(text);
            if (value is Java.Lang.ICharSequence chars && underlying == typeof(string))
                return chars.ToString();
            if (underlying.IsEnum)
                return value is string name ? Enum.Parse(underlying, name) : Enum.ToObject(underlying, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);

            return value;
        }

        /// <summary>
        /// Truthiness of a bound value: null, false, zero and "" are false; any other object true.
        /// </summary>
        public static bool IsTrue(object value) => value switch
        {
            null => false,
            bool flag => flag,
            string text => text.Length > 0,
            IConvertible number when value.GetType().IsPrimitive || value is decimal => Convert.ToDouble(number, CultureInfo.InvariantCulture) != 0,
            _ => true
        };
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>
    /// Sets one value on a view (or any object); two-way targets report their own changes through
    /// <see cref="ValueChanged"/> once <see cref="SubscribeToEvents"/> has run.
    /// </summary>
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetValueType { get; }

        MvxBindingMode DefaultMode { get; }

        void SetValue(object value);

        void SubscribeToEvents();

        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target)
        {
            Target = target;
        }

        public object Target { get; private set; }

        public abstract Type TargetValueType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        protected void FireValueChanged(object newValue) =>
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
                Target = null;
        }
    }

    /// <summary>
    /// Hands each value to <see cref="SetValueImpl"/> while the target is still there.
    /// </summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target) : base(target)
        {
        }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
                return;

            SetValueImpl(target, value);
        }

        protected abstract void SetValueImpl(object target, object value);
    }

    /// <summary>
    /// Binds a public property of the target by reflection. A two-way binding listens to the
    /// target's "{Name}Changed" or "{Name}Change" event; the default mode is two-way only for the
    /// values a user edits (an EditText's Text, a checkable's Checked, a SeekBar's Progress). The
    /// first value is set even when the property already holds it.
    /// </summary>
    internal sealed class MvxPropertyTargetBinding : MvxConvertingTargetBinding
    {
        private readonly PropertyInfo _property;
        private EventInfo _changeEvent;
        private Delegate _changeHandler;
        private bool _valueSet;

        public MvxPropertyTargetBinding(object target, PropertyInfo property) : base(target)
        {
            _property = property;
        }

        public override Type TargetValueType => _property.PropertyType;

        public override MvxBindingMode DefaultMode => (_property.Name, Target) switch
        {
            ("Text", EditText) => MvxBindingMode.TwoWay,
            ("Checked", ICheckable) => MvxBindingMode.TwoWay,
            ("Progress", SeekBar) => MvxBindingMode.TwoWay,
            _ => MvxBindingMode.OneWay
        };

        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }

            return null;
        }

        public override void SubscribeToEvents()
        {
            var target = Target;
            if (target == null || _changeHandler != null)
                return;

            _changeEvent = target.GetType().GetEvent(_property.Name + "Changed") ?? target.GetType().GetEvent(_property.Name + "Change");
            if (_changeEvent == null)
            {
                MvxBindingLog.Warning($"{target.GetType().Name}.{_property.Name} has no change event: two-way binding works one way only");
                return;
            }

            _changeHandler = MvxEventHandlers.Create(_changeEvent, this, nameof(OnTargetChanged));
            _changeEvent.AddEventHandler(target, _changeHandler);
        }

        private void OnTargetChanged(object sender, EventArgs e)
        {
            var target = Target;
            if (target != null && _property.CanRead)
                FireValueChanged(_property.GetValue(target));
        }

        protected override void SetValueImpl(object target, object value)
        {
            if (!_property.CanWrite)
                return;

            var coerced = MvxValueCoercion.Coerce(value, _property.PropertyType);
            if (_valueSet && _property.CanRead && Equals(_property.GetValue(target), coerced))
                return;

            _valueSet = true;
            _property.SetValue(target, coerced);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _changeHandler != null && Target != null)
                _changeEvent.RemoveEventHandler(Target, _changeHandler);
            _changeHandler = null;
            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Builds a handler of any EventHandler-shaped event type for an (object, EventArgs) method.
    /// </summary>
    internal static class MvxEventHandlers
    {
        public static Delegate Create(EventInfo eventInfo, object instance, string methodName)
        {
            var method = instance.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Delegate.CreateDelegate(eventInfo.EventHandlerType, instance, method);
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>
    /// Named target bindings: a binding set's For("Name") (or For(v => v.BindName())) on a target
    /// of the registered type (or a subclass) gets the binding the factory makes; other names bind
    /// the target's property of that name.
    /// </summary>
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterCustomBindingFactory<TTarget>(string targetName, Func<TTarget, IMvxTargetBinding> factory) where TTarget : class;

        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly List<(string name, Type type, Func<object, IMvxTargetBinding> factory)> _factories =
            new List<(string, Type, Func<object, IMvxTargetBinding>)>();

        public void RegisterCustomBindingFactory<TTarget>(string targetName, Func<TTarget, IMvxTargetBinding> factory) where TTarget : class
        {
            lock (_factories)
            {
                _factories.RemoveAll(f => f.name == targetName && f.type == typeof(TTarget));
                _factories.Add((targetName, typeof(TTarget), target => factory((TTarget)target)));
            }
        }

        /// <summary>
        /// The registration of that name for the most derived type the target is.
        /// </summary>
        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null || targetName == null)
                return false;

            Func<object, IMvxTargetBinding> factory;
            lock (_factories)
            {
                factory = _factories
                    .Where(f => f.name == targetName && f.type.IsInstanceOfType(target))
                    .OrderByDescending(f => Depth(f.type))
                    .Select(f => f.factory)
                    .FirstOrDefault();
            }

            binding = factory?.Invoke(target);
            return binding != null;
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            for (var t = type; t != null; t = t.BaseType)
                depth++;
            return depth;
        }
    }
}

namespace MvvmCross.Binding.Bindings
{
    /// <summary>
    /// One applied binding: watches the source path on the context's data context (every object
    /// along the path through PropertyChanged, and the data context itself) and sets the target;
    /// two-way bindings write the target's changes back to the last property of the path.
    /// </summary>
    internal sealed class MvxFullBinding : IDisposable
    {
        private readonly object _gate = new object();
        private readonly IMvxBindingContext _context;
        private readonly string[] _path;
        private readonly IMvxValueConverter _converter;
        private readonly object _converterParameter;
        private readonly MvxBindingMode _mode;
        private readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();
        private IMvxTargetBinding _targetBinding;
        private object _leafOwner;
        private PropertyInfo _leafProperty;
        private bool _updatingTarget;
        private bool _disposed;

        private MvxFullBinding(IMvxBindingContext context, IMvxTargetBinding targetBinding, string sourcePath,
            IMvxValueConverter converter, object converterParameter, MvxBindingMode mode)
        {
            _context = context;
            _targetBinding = targetBinding;
            _path = string.IsNullOrEmpty(sourcePath) ? new string[0] : sourcePath.Split('.');
            _converter = converter;
            _converterParameter = converterParameter;
            _mode = mode == MvxBindingMode.Default ? targetBinding.DefaultMode : mode;
        }

        /// <summary>
        /// Makes and starts the binding; null (with a warning) when the target cannot be bound.
        /// </summary>
        public static MvxFullBinding Create(IMvxBindingContext context, object target, string targetName, string sourcePath,
            IMvxValueConverter converter, object converterParameter, MvxBindingMode mode)
        {
            if (target == null)
            {
                MvxBindingLog.Warning($"Binding to {sourcePath} skipped: the target is null");
                return null;
            }

            var targetBinding = CreateTargetBinding(target, targetName);
            if (targetBinding == null)
            {
                MvxBindingLog.Warning($"{target.GetType().Name} has no binding target '{targetName}'");
                return null;
            }

            var binding = new MvxFullBinding(context, targetBinding, sourcePath, converter, converterParameter, mode);
            binding.Start();
            return binding;
        }

        private static IMvxTargetBinding CreateTargetBinding(object target, string targetName)
        {
            // A text view's (and button's) default binding property is its text.
            if (string.IsNullOrEmpty(targetName) && target is TextView)
                targetName = "Text";
            if (string.IsNullOrEmpty(targetName))
                return null;

            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve<IMvxTargetBindingFactoryRegistry>(out var registry) &&
                registry.TryCreateBinding(target, targetName, out var custom))
                return custom;

            var property = MvxPropertyTargetBinding.FindProperty(target.GetType(), targetName);
            return property == null ? null : new MvxPropertyTargetBinding(target, property);
        }

        private void Start()
        {
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _targetBinding.SubscribeToEvents();
                _targetBinding.ValueChanged += OnTargetValueChanged;
            }

            if (_mode != MvxBindingMode.OneTime)
                _context.DataContextChanged += OnDataContextChanged;

            UpdateFromSource();
        }

        private void OnDataContextChanged(object sender, EventArgs e) => UpdateFromSource();

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || Array.IndexOf(_path, e.PropertyName) >= 0)
                UpdateFromSource();
        }

        /// <summary>
        /// Walks the path again (re-watching each object on it) and sets the target when the whole
        /// path resolves.
        /// </summary>
        private void UpdateFromSource()
        {
            lock (_gate)
            {
                if (_disposed)
                    return;

                Unwatch();
                if (!TryResolve(_mode != MvxBindingMode.OneTime, out var value, out var broken) || _mode == MvxBindingMode.OneWayToSource)
                    return;

                // A null part way along the path gives the target its type's default, unconverted.
                if (broken)
                    value = _targetBinding.TargetValueType is { IsValueType: true } type ? Activator.CreateInstance(type) : null;
                else if (_converter != null)
                {
                    try
                    {
                        value = _converter.Convert(value, _targetBinding.TargetValueType, _converterParameter, CultureInfo.CurrentUICulture);
                    }
                    catch (Exception exception)
                    {
                        MvxBindingLog.Warning($"{_converter.GetType().Name} failed on {string.Join(".", _path)}", exception);
                        return;
                    }
                }

                _updatingTarget = true;
                try
                {
                    _targetBinding.SetValue(value);
                }
                catch (Exception exception)
                {
                    MvxBindingLog.Warning($"Setting the target of {string.Join(".", _path)} failed", exception);
                }
                finally
                {
                    _updatingTarget = false;
                }
            }
        }

        private bool TryResolve(bool watch, out object value, out bool broken)
        {
            broken = false;
            value = _context.DataContext;
            _leafOwner = null;
            _leafProperty = null;
            if (value == null)
                return false;

            for (var i = 0; i < _path.Length; i++)
            {
                if (value == null)
                {
                    _leafOwner = null;
                    return broken = true;
                }

                if (watch && value is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnSourcePropertyChanged;
                    _watched.Add(notifying);
                }

                var property = MvxPropertyTargetBinding.FindProperty(value.GetType(), _path[i]);
                if (property == null || !property.CanRead)
                {
                    MvxBindingLog.Warning($"{value.GetType().Name} has no property {_path[i]}");
                    return false;
                }

                _leafOwner = value;
                _leafProperty = property;
                value = property.GetValue(value);
            }

            return true;
        }

        private void Unwatch()
        {
            foreach (var notifying in _watched)
                notifying.PropertyChanged -= OnSourcePropertyChanged;
            _watched.Clear();
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs e)
        {
            lock (_gate)
            {
                if (_disposed || _updatingTarget || _leafOwner == null || _leafProperty == null || !_leafProperty.CanWrite)
                    return;

                try
                {
                    var value = e.Value;
                    if (_converter != null)
                        value = _converter.ConvertBack(value, _leafProperty.PropertyType, _converterParameter, CultureInfo.CurrentUICulture);

                    value = MvxValueCoercion.Coerce(value, _leafProperty.PropertyType);
                    if (!Equals(_leafProperty.GetValue(_leafOwner), value))
                        _leafProperty.SetValue(_leafOwner, value);
                }
                catch (Exception exception)
                {
                    MvxBindingLog.Warning($"Writing back to {string.Join(".", _path)} failed", exception);
                }
            }
        }

        public void Dispose()
        {
            lock (_gate)
            {
                if (_disposed)
                    return;

                _disposed = true;
                Unwatch();
                _context.DataContextChanged -= OnDataContextChanged;
                _targetBinding.ValueChanged -= OnTargetValueChanged;
                _targetBinding.Dispose();
                _targetBinding = null;
            }
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }

        event EventHandler DataContextChanged;

        /// <summary>
        /// Runs the action now when there is a data context, else when the first one is set.
        /// </summary>
        void DelayBind(Action action);

        void RegisterBinding(object target, IDisposable binding);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext, IDisposable
    {
        private readonly List<Action> _delayedActions = new List<Action>();
        private readonly List<(object target, IDisposable binding)> _bindings = new List<(object, IDisposable)>();
        private object _dataContext;

        public MvxBindingContext() : this(null)
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value))
                    return;

                _dataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
                if (value != null)
                    RunDelayedActions();
            }
        }

        public void DelayBind(Action action)
        {
            if (_dataContext != null)
            {
                action();
                return;
            }

            lock (_delayedActions)
                _delayedActions.Add(action);
        }

        public void RegisterBinding(object target, IDisposable binding)
        {
            lock (_bindings)
                _bindings.Add((target, binding));
        }

        /// <summary>
        /// Actions queued by DelayBind stay queued in this stub, so they still run when a data
        /// context is first set; MvvmCross's ClearAllBindings also clears the delayed bindings
        /// along with the view and direct ones.
        /// </summary>
        public void ClearAllBindings()
        {
            List<(object target, IDisposable binding)> bindings;
            lock (_bindings)
            {
                bindings = _bindings.ToList();
                _bindings.Clear();
            }

            foreach (var (_, binding) in bindings)
                binding.Dispose();
        }

        public void Dispose() => ClearAllBindings();

        private void RunDelayedActions()
        {
            List<Action> actions;
            lock (_delayedActions)
            {
                actions = _delayedActions.ToList();
                _delayedActions.Clear();
            }

            foreach (var action in actions)
                action();
        }
    }

    /// <summary>
    /// A binding context that is disposed (its bindings cleared) by its owner.
    /// </summary>
    public class MvxTaskBasedBindingContext : MvxBindingContext
    {
    }

    /// <summary>
    /// Collects the bindings of one owner; <see cref="Apply"/> makes them live in the owner's
    /// binding context, against its data context.
    /// </summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : IDisposable
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<Func<IMvxBindingContext, IDisposable>> _pending = new List<Func<IMvxBindingContext, IDisposable>>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget)
            where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            lock (_pending)
            {
                _pending.Add(context =>
                {
                    var binding = MvxFullBinding.Create(context, description.Target, description.TargetPath, description.SourcePath,
                        description.Converter, description.ConverterParameter, description.Mode);
                    if (binding != null)
                        context.RegisterBinding(description.Target, binding);
                    return binding;
                });
            }

            return description;
        }

        public void Apply()
        {
            List<Func<IMvxBindingContext, IDisposable>> pending;
            lock (_pending)
            {
                pending = _pending.ToList();
                _pending.Clear();
            }

            var context = _owner.BindingContext ??= new MvxBindingContext();
            foreach (var apply in pending)
                apply(context);
        }

        public void Dispose()
        {
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner =>
            new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);

        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) =>
            (owner.BindingContext ??= new MvxBindingContext()).DelayBind(action);

        public static void CreateBindingContext(this IMvxBindingContextOwner owner) =>
            owner.BindingContext = new MvxBindingContext();
    }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items is ICollection collection)
                return collection.Count;

            var count = 0;
            var enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
                count++;
            return count;
        }

        internal static object ElementAt(this IEnumerable items, int position)
        {
            if (items is IList list)
                return list[position];

            var index = 0;
            foreach (var item in items)
            {
                if (index++ == position)
                    return item;
            }

            throw new ArgumentOutOfRangeException(nameof(position));
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    using MvvmCross.Binding.BindingContext;

    /// <summary>
    /// Binding names for For(v => v.BindX()).
    /// </summary>
    public static class MvxAndroidBindingNames
    {
        public static string BindClick(this View view) => "Click";

        public static string BindVisible(this View view) => "Visible";

        public static string BindText(this TextView view) => "Text";

        public static MvxFluentBindingDescription<TTarget, TSource> BindVisible<TTarget, TSource>(
            this MvxFluentBindingDescription<TTarget, TSource> description) where TTarget : View =>
            description.For("Visible");
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    using MvvmCross.Binding.BindingContext;

    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    /// <summary>
    /// A binding context that inflates layouts; views made while it inflates (an MvxRecyclerView's
    /// own adapter) take it as their parent context.
    /// </summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        [ThreadStatic]
        private static Stack<IMvxAndroidBindingContext> _inflating;

        private readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }

        /// <summary>
        /// The context inflating on this thread, if any.
        /// </summary>
        internal static IMvxAndroidBindingContext Current => _inflating is { Count: > 0 } ? _inflating.Peek() : null;

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            using (Inflating(this))
            {
                var inflater = LayoutInflaterHolder?.LayoutInflater
                               ?? LayoutInflater.FromContext(viewGroup?.Context ?? _droidContext ?? global::Android.App.Application.Context);
                return inflater.Inflate(resourceId, viewGroup, attachToRoot);
            }
        }

        internal static IDisposable Inflating(IMvxAndroidBindingContext context)
        {
            (_inflating ??= new Stack<IMvxAndroidBindingContext>()).Push(context);
            return new PopOnDispose();
        }

        private sealed class PopOnDispose : IDisposable
        {
            public void Dispose() => _inflating.Pop();
        }
    }

    public static class MvxBindingContextOwnerInflateExtensions
    {
        /// <summary>
        /// Inflates the layout through the owner's Android binding context.
        /// </summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot) =>
            ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup, attachToRoot);
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target)
        {
        }
    }

    /// <summary>
    /// A target binding typed to its view and value: values arrive converted to TValue.
    /// </summary>
    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxAndroidTargetBinding where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target)
        {
        }

        public override Type TargetValueType => typeof(TValue);

        protected sealed override void SetValueImpl(object target, object value) =>
            SetValueImpl((TTarget)target, (TValue)MvxValueCoercion.Coerce(value, typeof(TValue)));

        protected abstract void SetValueImpl(TTarget target, TValue value);
    }

    /// <summary>
    /// "Visible": a true value (non-null, non-zero, non-empty) shows the view, else it is gone.
    /// </summary>
    public class MvxViewVisibleBinding : MvxAndroidTargetBinding
    {
        public MvxViewVisibleBinding(object target) : base(target)
        {
        }

        public override Type TargetValueType => typeof(bool);

        protected override void SetValueImpl(object target, object value)
        {
            if (target is View view)
                view.Visibility = MvxValueCoercion.IsTrue(value) ? ViewStates.Visible : ViewStates.Gone;
        }
    }

    /// <summary>
    /// "Click": a click runs the bound command when it can execute; the view is enabled while the
    /// command can execute.
    /// </summary>
    public class MvxViewClickBinding : MvxAndroidTargetBinding<View, ICommand>
    {
        private ICommand _command;

        public MvxViewClickBinding(View view) : base(view)
        {
            view.Click += OnClick;
        }

        private void OnClick(object sender, EventArgs e)
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected override void SetValueImpl(View target, ICommand value)
        {
            if (_command != null)
                _command.CanExecuteChanged -= OnCanExecuteChanged;

            _command = value;
            if (_command != null)
                _command.CanExecuteChanged += OnCanExecuteChanged;

            OnCanExecuteChanged(this, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (Target is View view && _command != null)
                view.Enabled = _command.CanExecute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (Target is View view)
                    view.Click -= OnClick;
                if (_command != null)
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                _command = null;
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>
    /// Shows a drawable given by resource id, or by resource name.
    /// </summary>
    public class MvxImageViewResourceNameTargetBinding : MvxAndroidTargetBinding<ImageView, object>
    {
        public MvxImageViewResourceNameTargetBinding(ImageView imageView) : base(imageView)
        {
        }

        protected override void SetValueImpl(ImageView target, object value)
        {
            var id = value switch
            {
                int resourceId => resourceId,
                string name when name.Length > 0 => target.Resources.GetIdentifier(name, "drawable", target.Context?.PackageName),
                _ => 0
            };
            target.SetImageResource(id);
        }
    }
}

namespace MvvmCross.Platforms.Android.WeakSubscription
{
    using MvvmCross.Binding.Bindings.Target;

    public static class MvxWeakSubscriptionExtensions
    {
        /// <summary>
        /// Subscribes to the named event without keeping the handler's owner alive; disposing
        /// unsubscribes.
        /// </summary>
        public static IDisposable WeakSubscribe(this View source, string eventName, EventHandler eventHandler)
        {
            var eventInfo = source.GetType().GetEvent(eventName)
                            ?? throw new ArgumentException($"{source.GetType().Name} has no event {eventName}", nameof(eventName));
            return new MvxWeakEventSubscription(source, eventInfo, eventHandler);
        }

        private sealed class MvxWeakEventSubscription : IDisposable
        {
            private readonly WeakReference _source;
            private readonly EventInfo _eventInfo;
            private readonly MethodInfo _method;
            private readonly WeakReference _handlerTarget;
            private Delegate _ownHandler;

            public MvxWeakEventSubscription(object source, EventInfo eventInfo, EventHandler handler)
            {
                _source = new WeakReference(source);
                _eventInfo = eventInfo;
                _method = handler.Method;
                _handlerTarget = handler.Target == null ? null : new WeakReference(handler.Target);
                _ownHandler = MvxEventHandlers.Create(eventInfo, this, nameof(OnEvent));
                eventInfo.AddEventHandler(source, _ownHandler);
            }

            private void OnEvent(object sender, EventArgs e)
            {
                var target = _handlerTarget?.Target;
                if (_handlerTarget != null && target == null)
                {
                    Dispose();
                    return;
                }

                _method.Invoke(target, new[] { sender, e });
            }

            public void Dispose()
            {
                if (_ownHandler != null && _source.Target is { } source)
                    _eventInfo.RemoveEventHandler(source, _ownHandler);
                _ownHandler = null;
            }
        }
    }
}
