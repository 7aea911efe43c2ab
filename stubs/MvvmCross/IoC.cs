// Stand-in for MvvmCross's IoC container (MvvmCross.IoC): registrations, lazy singletons, open
// generics, greediest-constructor injection, [MvxInject] properties, CreatableTypes registration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Marks a property the container sets after construction.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MvxInjectAttribute : Attribute
    {
    }

    public interface IMvxIoCProvider
    {
        bool CanResolve(Type type);
        object Resolve(Type type);
        T Resolve<T>() where T : class;
        bool TryResolve(Type type, out object resolved);
        bool TryResolve<T>(out T resolved) where T : class;
        object IoCConstruct(Type type);
        T IoCConstruct<T>() where T : class;

        /// <summary>
        /// Each resolve constructs a new implementation; an open generic service maps to the
        /// open generic implementation closed with the same type arguments.
        /// </summary>
        void RegisterType(Type serviceType, Type implementationType);
        void RegisterSingleton(Type serviceType, object instance);
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton(Type serviceType, Func<object> constructor);
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, Type> _openGenerics = new Dictionary<Type, Type>();

        [ThreadStatic]
        private static HashSet<Type> _constructing;

        /// <summary>
        /// Creates the container, makes it <see cref="Mvx.IoCProvider"/> and registers the
        /// framework's own services (the container itself, view model loader, navigation).
        /// </summary>
        public static MvxIoCProvider Initialize()
        {
            var provider = new MvxIoCProvider();
            Mvx.IoCProvider = provider;
            provider.RegisterSingleton<IMvxIoCProvider>(provider);
            provider.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            provider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
            return provider;
        }

        public bool CanResolve(Type type) => TryGetResolver(type, out _);

        public object Resolve(Type type)
        {
            // When nothing is registered, MvvmCross throws its own MvxIoCResolveException, both
            // here and when IoCConstruct finds no usable constructor. This stub throws
            // InvalidOperationException in both cases, so code that catches the MvvmCross
            // exception type will not catch these.
            if (!TryGetResolver(type, out var resolver))
                throw new InvalidOperationException($"Failed to resolve type {type.FullName}: nothing is registered for it");

            return resolver();
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public bool TryResolve(Type type, out object resolved)
        {
            resolved = TryGetResolver(type, out var resolver) ? resolver() : null;
            return resolved != null;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var result = TryResolve(typeof(T), out var instance);
            resolved = instance as T;
            return result;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            _constructing ??= new HashSet<Type>();
            if (!_constructing.Add(type))
                throw new InvalidOperationException($"Cyclic dependency while constructing {type.FullName}");

            try
            {
                // The constructor with the most parameters that can all be resolved (or have defaults).
                foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    var parameters = constructor.GetParameters();
                    if (!parameters.All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                        continue;

                    var arguments = parameters
                        .Select(p => TryGetResolver(p.ParameterType, out var resolver) ? resolver() : p.DefaultValue)
                        .ToArray();
                    // [MvxInject] properties are filled before the constructor body runs: the
                    // view models' constructors already use them (e.g. TextProvider).
                    var instance = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                    // MvvmCross runs the constructor first and injects properties afterwards. Here
                    // injection comes before constructor.Invoke, and that call also runs the field
                    // initializers. So an [MvxInject] property that has an initializer ends up
                    // with the initializer's value, not the injected one.
                    InjectProperties(instance);
                    constructor.Invoke(instance, arguments);
                    return instance;
                }

                var missing = type.GetConstructors().SelectMany(c => c.GetParameters())
                    .Where(p => !CanResolve(p.ParameterType) && !p.HasDefaultValue)
                    .Select(p => p.ParameterType.Name).Distinct();
                throw new InvalidOperationException(
                    $"Failed to construct {type.FullName}: no public constructor whose parameters can all be resolved (missing: {string.Join(", ", missing)})");
            }
            finally
            {
                _constructing.Remove(type);
            }
        }

        public void RegisterType(Type serviceType, Type implementationType)
        {
            lock (_lock)
            {
                if (serviceType.IsGenericTypeDefinition)
                    _openGenerics[serviceType] = implementationType;
                else
                    _resolvers[serviceType] = () => IoCConstruct(implementationType);
            }
        }

        public void RegisterSingleton(Type serviceType, object instance)
        {
            lock (_lock)
                _resolvers[serviceType] = () => instance;
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class =>
            RegisterSingleton(typeof(TInterface), instance);

        public void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface =>
            RegisterSingleton(typeof(TInterface), IoCConstruct(typeof(TType)));

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface =>
            LazyConstructAndRegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class =>
            LazyConstructAndRegisterSingleton(typeof(TInterface), () => constructor());

        public void LazyConstructAndRegisterSingleton(Type serviceType, Func<object> constructor)
        {
            var singleton = OnceOnly(constructor);
            lock (_lock)
                _resolvers[serviceType] = singleton;
        }

        /// <summary>
        /// Wraps a factory so it runs once, on first call; a failed run is retried on the next call.
        /// </summary>
        internal static Func<object> OnceOnly(Func<object> constructor)
        {
            var gate = new object();
            object instance = null;
            return () =>
            {
                lock (gate)
                    return instance ??= constructor();
            };
        }

        private bool TryGetResolver(Type type, out Func<object> resolver)
        {
            lock (_lock)
            {
                if (_resolvers.TryGetValue(type, out resolver))
                    return true;

                if (type.IsGenericType && _openGenerics.TryGetValue(type.GetGenericTypeDefinition(), out var openImplementation))
                {
                    var implementation = openImplementation.MakeGenericType(type.GetGenericArguments());
                    resolver = () => IoCConstruct(implementation);
                    return true;
                }
            }

            // ILogger<T> comes from the registered ILoggerFactory.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ILogger<>) &&
                TryGetResolver(typeof(ILoggerFactory), out var factoryResolver))
            {
                var loggerType = typeof(Logger<>).MakeGenericType(type.GetGenericArguments());
                resolver = () => Activator.CreateInstance(loggerType, factoryResolver());
                return true;
            }

            resolver = null;
            return false;
        }

        private void InjectProperties(object instance)
        {
            var properties = instance.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.IsDefined(typeof(MvxInjectAttribute), true) && p.SetMethod != null);

            foreach (var property in properties)
            {
                if (TryGetResolver(property.PropertyType, out var resolver))
                    property.SetValue(instance, resolver());
            }
        }
    }

    /// <summary>
    /// A creatable type with the services it is registered under.
    /// </summary>
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }

        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>
        /// Concrete, non-generic classes of the assembly that have a public constructor.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters &&
                                    !t.IsDefined(typeof(CompilerGeneratedAttribute), false) &&
                                    t.GetConstructors().Length > 0);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith) =>
            types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>
        /// Registers each type under all its interfaces; one instance, made on first resolve, is
        /// shared by all of them.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var provider = Mvx.IoCProvider;
            foreach (var pair in pairs.ToList())
            {
                var implementationType = pair.ImplementationType;
                var shared = MvxIoCProvider.OnceOnly(() => provider.IoCConstruct(implementationType));

                foreach (var serviceType in pair.ServiceTypes)
                    provider.LazyConstructAndRegisterSingleton(serviceType, shared);
            }
        }
    }
}
