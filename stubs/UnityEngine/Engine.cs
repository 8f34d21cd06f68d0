// Stand-in for the Unity engine's host: its own thread, the frame loop with the player loop phases,
// fixed-step time, the messages (Awake, Update, OnDestroy), Instantiate and end-of-frame Destroy.
// The host (the example, the tests) drives it through Invoke, Frame and RunSeconds.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine.LowLevel;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 1f / 60f;

        private static readonly BlockingCollection<Action> Requests = new BlockingCollection<Action>();
        private static readonly EngineSynchronizationContext Context = new EngineSynchronizationContext();
        private static readonly List<Component> Live = new List<Component>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly object Gate = new object();
        private static Thread _thread;

        internal static PlayerLoopSystem Loop = DefaultLoop();

        /// <summary>Runs the action on the engine's thread and waits for it; starts the engine on first use.</summary>
        public static void Invoke(Action action)
        {
            Start();
            if (Thread.CurrentThread == _thread)
            {
                action();
                return;
            }

            ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            Requests.Add(() =>
            {
                try { action(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            done.Wait();
            error?.Throw();
        }

        public static T Invoke<T>(Func<T> func)
        {
            T result = default;
            Invoke(() => { result = func(); });
            return result;
        }

        public static void Frame(int count = 1) => Invoke(() =>
        {
            for (var i = 0; i < count; i++)
            {
                RunFrame();
            }
        });

        public static void RunSeconds(float seconds) => Frame((int)Math.Round(seconds / FrameStep));

        private static void Start()
        {
            lock (Gate)
            {
                if (_thread != null)
                {
                    return;
                }

                _thread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(Context);
                    foreach (var request in Requests.GetConsumingEnumerable())
                    {
                        request();
                    }
                }) { IsBackground = true, Name = "Engine" };
                _thread.Start();
            }

            Invoke(RunInitializeOnLoadMethods);
        }

        private static void RunInitializeOnLoadMethods()
        {
            var seen = new HashSet<string>();
            var pending = new Stack<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var methods = new List<MethodInfo>();
            while (pending.Count > 0)
            {
                var assembly = pending.Pop();
                var assemblyName = assembly.GetName().Name;
                if (!seen.Add(assemblyName) || new[] { "System", "Microsoft", "netstandard", "mscorlib", "xunit", "testhost" }.Any(assemblyName.StartsWith))
                {
                    continue;
                }

                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    try { pending.Push(Assembly.Load(reference)); }
                    catch (Exception) { }
                }

                methods.AddRange(assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))));
            }

            foreach (var method in methods.OrderBy(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType))
            {
                method.Invoke(null, null);
            }
        }

        private static PlayerLoopSystem DefaultLoop()
        {
            PlayerLoopSystem Phase(Type type, params PlayerLoopSystem[] systems) => new PlayerLoopSystem { type = type, subSystemList = systems };
            return Phase(null,
                Phase(typeof(PlayerLoop.TimeUpdate)),
                Phase(typeof(PlayerLoop.Initialization)),
                Phase(typeof(PlayerLoop.EarlyUpdate)),
                Phase(typeof(PlayerLoop.FixedUpdate)),
                Phase(typeof(PlayerLoop.PreUpdate)),
                Phase(typeof(PlayerLoop.Update),
                    new PlayerLoopSystem { type = typeof(PlayerLoop.Update.ScriptRunBehaviourUpdate), updateDelegate = RunBehaviourUpdate },
                    new PlayerLoopSystem { type = typeof(PlayerLoop.Update.ScriptRunDelayedTasks), updateDelegate = Context.Run }),
                Phase(typeof(PlayerLoop.PreLateUpdate)),
                Phase(typeof(PlayerLoop.PostLateUpdate)));
        }

        private static void RunFrame()
        {
            Time.frameCount++;
            Time.time = Time.realtimeSinceStartup = Time.frameCount * FrameStep;
            Time.deltaTime = Time.unscaledDeltaTime = FrameStep;
            RunSystems(Loop.subSystemList);

            while (PendingDestroy.Count > 0)
            {
                var obj = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void RunSystems(PlayerLoopSystem[] systems)
        {
            foreach (var system in systems ?? Array.Empty<PlayerLoopSystem>())
            {
                system.updateDelegate?.Invoke();
                RunSystems(system.subSystemList);
            }
        }

        private static void RunBehaviourUpdate()
        {
            foreach (var component in Live.ToList())
            {
                if (component is Behaviour { enabled: true, awoken: true, destroyed: false } behaviour && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }
        }

        /// <summary>Calls a message by name, private ones too, the most derived first; exceptions are logged.</summary>
        private static void Send(Component component, string message)
        {
            var type = component.GetType();
            if (!Messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }

                Messages[(type, message)] = method;
            }

            try { method?.Invoke(component, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, component); }
        }

        internal static Component Attach(GameObject gameObject, Component component)
        {
            component.gameObject = gameObject;
            gameObject.components.Add(component);
            Live.Add(component);
            return component;
        }

        /// <summary>Awake for every component not yet awoken, once its object is active in the hierarchy.</summary>
        internal static void AwakeHierarchy(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            foreach (var component in gameObject.components.ToList().Where(c => !c.awoken && !c.destroyed))
            {
                component.awoken = true;
                Send(component, "Awake");
            }

            foreach (var child in gameObject.transform.children.ToList())
            {
                AwakeHierarchy(child.gameObject);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!(obj is null) && !PendingDestroy.Contains(obj))
            {
                PendingDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }

            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }

                foreach (var component in gameObject.components.ToList())
                {
                    DestroyNow(component);
                }

                gameObject.transform.parent?.children.Remove(gameObject.transform);
            }
            else if (obj is Component component)
            {
                if (component.awoken)
                {
                    Send(component, "OnDestroy");
                }

                component.gameObject.components.Remove(component);
                Live.Remove(component);
            }

            obj.destroyed = true;
        }

        /// <summary>
        /// Clones the original's whole hierarchy: serialized fields are copied, references to objects
        /// inside it point at their clones, the others are kept.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject ?? throw new ArgumentException("Only game objects and components can be instantiated");
            var clones = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, clones);
            clone.name = source.name + "(Clone)";
            foreach (var pair in clones)
            {
                CopySerializedFields(pair.Key, pair.Value, clones);
            }

            clone.transform.SetParent(parent);
            clone.active = source.active;
            AwakeHierarchy(clone);
            return (T)clones[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> clones)
        {
            var clone = new GameObject(source.name) { active = false };
            clones[source] = clone;
            clones[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                clones[component] = Attach(clone, (Component)Activator.CreateInstance(component.GetType(), true));
            }

            foreach (var child in source.transform.children)
            {
                var childClone = CloneTree(child.gameObject, clones);
                childClone.transform.SetParent(clone.transform);
                childClone.active = child.gameObject.active;
            }

            return clone;
        }

        private static void CopySerializedFields(Object source, Object clone, Dictionary<Object, Object> clones)
        {
            for (var type = source.GetType(); type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType)
                        || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }

                    var value = field.GetValue(source);
                    field.SetValue(clone, value is Object obj && clones.TryGetValue(obj, out var mapped) ? mapped : value);
                }
            }
        }

        /// <summary>Runs posted work during the frame; an exception is logged as an error, as the engine does.</summary>
        private sealed class EngineSynchronizationContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));

            public void Run()
            {
                for (var count = _posted.Count; count > 0 && _posted.TryDequeue(out var work); count--)
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
