// Stand-in for Zenject: [Inject] on fields (with an Id) and methods, IInitializable and ITickable, a
// container that binds singletons and instances, MonoInstaller, and a SceneContext that runs the
// installers, injects the scene's objects, initializes once and ticks every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Only fields and methods take [Inject] in this stub, while Zenject also allows it on
    /// properties, constructors and parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public interface ITickable
    {
        void Tick();
    }

    public class Binding
    {
        private readonly DiContainer _container;
        internal readonly List<Type> ContractTypes = new List<Type>();
        internal readonly Type ConcreteType;
        internal object Id;
        internal object Instance;

        internal Binding(DiContainer container, Type type)
        {
            _container = container;
            ConcreteType = type;
            ContractTypes.Add(type);
        }

        public Binding WithId(object id)
        {
            Id = id;
            return this;
        }

        /// <summary>
        /// AsSingle changes nothing in this stub. GetInstance caches one instance for every
        /// binding, so a binding without AsSingle is shared too, while Zenject would create a new
        /// instance on each resolve.
        /// </summary>
        public Binding AsSingle() => this;

        internal object GetInstance() => Instance ??= _container.Instantiate(ConcreteType);
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private readonly List<Binding> _bindings = new List<Binding>();

        public Binding Bind<T>()
        {
            var binding = new Binding(this, typeof(T));
            _bindings.Add(binding);
            return binding;
        }

        public Binding BindInterfacesAndSelfTo<T>()
        {
            var binding = Bind<T>();
            binding.ContractTypes.AddRange(typeof(T).GetInterfaces());
            return binding;
        }

        public Binding BindInstance<T>(T instance)
        {
            var binding = Bind<T>();
            binding.Instance = instance;
            return binding;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T), null);

        public List<T> ResolveAll<T>() => _bindings.Where(b => b.ContractTypes.Contains(typeof(T))).Select(b => (T)b.GetInstance()).ToList();

        private object Resolve(Type type, object id)
        {
            var binding = _bindings.FirstOrDefault(b => b.ContractTypes.Contains(type) && Equals(b.Id, id));
            // A type that cannot be resolved throws InvalidOperationException here, while Zenject
            // throws its own ZenjectException.
            return binding?.GetInstance() ?? throw new InvalidOperationException($"Unable to resolve {type.Name}{(id == null ? "" : " with id " + id)}");
        }

        public T Instantiate<T>() => (T)Instantiate(typeof(T));

        internal object Instantiate(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType, null)).ToArray());
            Inject(instance);
            return instance;
        }

        /// <summary>Fills [Inject] fields, then calls [Inject] methods, private ones and base classes' included.</summary>
        public void Inject(object instance)
        {
            var types = new List<Type>();
            for (var type = instance.GetType(); type != null; type = type.BaseType)
            {
                types.Insert(0, type);
            }

            foreach (var field in types.SelectMany(t => t.GetFields(Members)))
            {
                var inject = field.GetCustomAttribute<InjectAttribute>();
                if (inject != null)
                {
                    field.SetValue(instance, Resolve(field.FieldType, inject.Id));
                }
            }

            foreach (var method in types.SelectMany(t => t.GetMethods(Members)).Where(m => m.IsDefined(typeof(InjectAttribute))))
            {
                method.Invoke(instance, method.GetParameters().Select(p => Resolve(p.ParameterType, null)).ToArray());
            }
        }
    }

    public class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }

        internal void InstallBindings(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        private List<ITickable> _tickables = new List<ITickable>();

        public DiContainer Container { get; } = new DiContainer();

        /// <summary>Runs the installers, injects the scene's objects, then initializes the IInitializables once.</summary>
        public void Install(params object[] sceneObjects)
        {
            Installers.ForEach(i => i.InstallBindings(Container));
            foreach (var sceneObject in sceneObjects)
            {
                Container.Inject(sceneObject);
            }

            Container.ResolveAll<IInitializable>().ForEach(i => i.Initialize());
            _tickables = Container.ResolveAll<ITickable>();
        }

        private void Update() => _tickables.ForEach(t => t.Tick());
    }
}
