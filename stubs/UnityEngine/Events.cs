// Stand-in for the Unity engine (UnityEngine.Events): events with inspector-style persistent calls and runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // The argument is kept in serializable fields (an Object, or a value as invariant text and its type), as Unity does.
    [Serializable]
    public class PersistentCall
    {
        public Object target, objectArgument;
        public string method, argument, argumentType;

        internal object Argument
        {
            get
            {
                if ((object)objectArgument != null) return objectArgument;
                if (argumentType == null) return null;
                var t = Type.GetType(argumentType);
                return t.IsEnum ? Enum.Parse(t, argument) : Convert.ChangeType(argument, t, CultureInfo.InvariantCulture);
            }
            set
            {
                objectArgument = value as Object;
                if (value == null || objectArgument != null) return;
                argument = Convert.ToString(value, CultureInfo.InvariantCulture);
                argumentType = value.GetType().AssemblyQualifiedName;
            }
        }
    }

    // Persistent calls are serialized (Instantiate copies them onto the copy's targets); runtime listeners are not.
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_Calls = new List<PersistentCall>();
        List<Delegate> m_Listeners;

        /// <summary>
        /// Unity adds persistent calls through editor-only tools (UnityEventTools), not through a
        /// method on the event.
        /// </summary>
        public void AddPersistentListener(Object target, string method, object argument = null)
            => m_Calls.Add(new PersistentCall { target = target, method = method, Argument = argument });
        protected void Add(Delegate d) => (m_Listeners ??= new List<Delegate>()).Add(d);
        protected void Remove(Delegate d) => m_Listeners?.Remove(d);
        public void RemoveAllListeners() => m_Listeners?.Clear();
        protected Delegate[] Listeners => m_Listeners?.ToArray() ?? new Delegate[0];

        // A call with a stored argument passes it; otherwise the event's own arguments, or none if the method takes none.
        protected void InvokePersistent(object[] args)
        {
            foreach (var c in m_Calls.ToArray())
            {
                if (c.target == null) continue;
                var arg = c.Argument;
                var a = arg != null ? new[] { arg } : args;
                var ms = c.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == c.method).ToArray();
                var mi = ms.FirstOrDefault(m => Fits(m, a));
                // The fallback to a parameterless method of that name is this stub's own; Unity
                // binds each persistent call to one stored method signature.
                if (mi == null) { mi = ms.FirstOrDefault(m => m.GetParameters().Length == 0); a = new object[0]; }
                if (mi == null) { Debug.LogError("Missing method " + c.method + " on " + c.target.name); continue; }
                try { mi.Invoke(c.target, a); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        static bool Fits(MethodInfo m, object[] a)
        {
            var p = m.GetParameters();
            return p.Length == a.Length && p.Select((x, i) => a[i] == null ? !x.ParameterType.IsValueType : x.ParameterType.IsInstanceOfType(a[i])).All(b => b);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction l in Listeners) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> l in Listeners) l(arg0);
        }
    }
}
