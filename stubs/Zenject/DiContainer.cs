// Stand-in for Zenject (Extenject): DiContainer with bindings, constructor, [Inject] field and method injection,
// AsSingle/WithArguments/NonLazy/FromComponentInHierarchy, IInitializable, InstantiatePrefab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute { }

    public interface IInitializable
    {
        void Initialize();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public sealed class BindingStatement
    {
        internal readonly DiContainer container;
        internal readonly Type[] contracts;
        internal readonly Type concrete;
        internal object[] args = new object[0];
        internal bool single, nonLazy, fromHierarchy, made;
        internal object instance;

        internal BindingStatement(DiContainer container, Type[] contracts, Type concrete)
        {
            this.container = container; this.contracts = contracts; this.concrete = concrete;
        }

        public BindingStatement AsSingle() { single = true; return this; }
        public BindingStatement WithArguments(params object[] arguments) { args = arguments ?? new object[] { null }; return this; }
        public BindingStatement NonLazy() { nonLazy = true; return this; }
        public BindingStatement FromComponentInHierarchy() { fromHierarchy = true; return this; }

        internal object Get()
        {
            if (made) return instance;
            object o;
            if (fromHierarchy)
            {
                o = Host.sceneRoots.Concat(Host.keepRoots).ToArray()
                    .SelectMany(r => r.GetComponentsInChildren<Component>(true)).FirstOrDefault(c => concrete.IsInstanceOfType(c));
                if (o != null && single) { instance = o; made = true; }
                return o;
            }
            o = container.Construct(concrete, args);
            if (single) { instance = o; made = true; }   // before field injection, so cycles through fields resolve
            container.Inject(o);
            return o;
        }
    }

    public class DiContainer
    {
        readonly DiContainer parent;
        readonly List<BindingStatement> bindings = new List<BindingStatement>();

        public DiContainer() : this(null) { }
        public DiContainer(DiContainer parent)
        {
            this.parent = parent;
            var self = Add(new[] { typeof(DiContainer) }, typeof(DiContainer));
            self.single = self.made = true;
            self.instance = this;
        }

        BindingStatement Add(Type[] contracts, Type concrete)
        {
            var b = new BindingStatement(this, contracts, concrete);
            bindings.Add(b);
            return b;
        }

        public BindingStatement Bind<TContract>() => Add(new[] { typeof(TContract) }, typeof(TContract));
        public BindingStatement BindInterfacesAndSelfTo<T>() => Add(typeof(T).GetInterfaces().Append(typeof(T)).ToArray(), typeof(T));

        public T Resolve<T>() => (T)Resolve(typeof(T));
        public object Resolve(Type type) =>
            TryResolve(type, out var o) ? o : throw new ZenjectException("Unable to resolve '" + type.FullName + "'.");

        bool TryResolve(Type type, out object value)
        {
            for (var c = this; c != null; c = c.parent)
            {
                // The first binding whose contracts include the type wins, where Zenject throws
                // when more than one binding matches a single Resolve.
                var b = c.bindings.FirstOrDefault(x => x.contracts.Contains(type));
                if (b != null) { value = b.Get(); return value != null; }
            }
            value = null;
            return false;
        }

        public void Inject(object target)
        {
            // A GameObject gets every MonoBehaviour below it injected, inactive ones included,
            // where Zenject keeps that for InjectGameObject and its Inject fills only the given
            // object's own members.
            if (target is GameObject g)
            {
                foreach (var mb in g.GetComponentsInChildren<MonoBehaviour>(true)) InjectFields(mb);
                return;
            }
            InjectFields(target);
        }

        void InjectFields(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(InjectAttribute))) continue;
                    if (TryResolve(f.FieldType, out var v)) f.SetValue(target, v);
                    else
                        throw new ZenjectException("Unable to resolve '" + f.FieldType.FullName + "' while injecting field '" + f.Name + "' of '" + target.GetType().FullName + "'.");
                }
            // then the [Inject] methods (without parameters)
            foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.IsDefined(typeof(InjectAttribute))) m.Invoke(target, null);
        }

        internal object Construct(Type type, object[] args)
        {
            var ctors = type.GetConstructors();
            var ctor = ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) throw new ZenjectException("No public constructor for '" + type.FullName + "'.");
            var ps = ctor.GetParameters();
            var used = new bool[args.Length];
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                var pt = ps[i].ParameterType;
                int j = -1;
                for (int k = 0; k < args.Length && j < 0; k++) if (!used[k] && args[k] != null && pt.IsInstanceOfType(args[k])) j = k;
                if (j >= 0) { used[j] = true; values[i] = args[j]; continue; }
                if (TryResolve(pt, out var v)) { values[i] = v; continue; }
                for (int k = 0; k < args.Length && j < 0; k++) if (!used[k] && args[k] == null && !pt.IsValueType) j = k;
                if (j >= 0) { used[j] = true; continue; }
                throw new ZenjectException("Unable to resolve '" + pt.FullName + "' for parameter '" + ps[i].Name + "' of the constructor of '" + type.FullName + "'.");
            }
            try { return ctor.Invoke(values); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        // Copies the prefab while it is inactive, injects the copy, then activates it: injection comes before Awake.
        public GameObject InstantiatePrefab(GameObject prefab, Transform parentTransform)
        {
            bool wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject go;
            try { go = UnityEngine.Object.Instantiate(prefab, parentTransform); }
            finally { prefab.SetActive(wasActive); }
            Inject(go);
            go.SetActive(wasActive);
            return go;
        }

        // After installing: NonLazy bindings are made, then every bound IInitializable is initialised, in binding order.
        internal void Start()
        {
            foreach (var b in bindings.ToArray()) if (b.nonLazy) b.Get();
            var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (var b in bindings.ToArray())
                if (b.contracts.Contains(typeof(IInitializable)) && b.Get() is IInitializable i && done.Add(i)) i.Initialize();
        }
    }
}
