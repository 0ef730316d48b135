// Stand-in for the engine's UnityEngine.Events: the UnityAction delegates and UnityEvent with runtime
// listeners and persistent calls (wired in a layout), the latter invoked by reflection on their targets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One call wired in a layout: the public method methodName of target, with argument when one is given,
    // else with the event's own arguments when the method takes them, else with none.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].methodName; }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            if (ReferenceEquals(target, null)) throw new ArgumentNullException("target", "persistent call " + methodName + " has no target");
            if (Methods(target, methodName).Count == 0)
                throw new ArgumentException(target.GetType().Name + " has no public method " + methodName);
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void AddDelegate(Delegate call) { m_Listeners.Add(call); }
        protected Delegate[] Listeners() { return m_Listeners.ToArray(); }

        // Persistent calls run first, in the order they were wired; a destroyed target is skipped.
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] callArgs;
                MethodInfo method = Resolve(call, args, out callArgs);
                if (method == null)
                    throw new ArgumentException(call.target.GetType().Name + "." + call.methodName + " takes no arguments the event can give");
                try
                {
                    method.Invoke(call.target, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        static List<MethodInfo> Methods(Object target, string name)
        {
            var found = new List<MethodInfo>();
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                if (m.Name == name) found.Add(m);
            return found;
        }

        static MethodInfo Resolve(PersistentCall call, object[] args, out object[] callArgs)
        {
            List<MethodInfo> methods = Methods(call.target, call.methodName);
            callArgs = null;
            if (call.argument != null)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    object value;
                    if (ps.Length == 1 && TryConvert(call.argument, ps[0].ParameterType, out value))
                    {
                        callArgs = new[] { value };
                        return m;
                    }
                }
                return null;
            }
            if (args.Length > 0)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    bool fits = true;
                    for (int i = 0; i < ps.Length; i++)
                        fits &= args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                    if (fits)
                    {
                        callArgs = args;
                        return m;
                    }
                }
            }
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == 0) return m;
            return null;
        }

        static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            try
            {
                if (type.IsEnum)
                    result = value is string ? Enum.Parse(type, (string)value) : Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
                else if (type.IsPrimitive || type == typeof(string))
                    result = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                else
                    return false;
                return true;
            }
            catch (FormatException) { return false; }
            catch (InvalidCastException) { return false; }
            catch (OverflowException) { return false; }
            catch (ArgumentException) { return false; }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// Unlike Unity, whose UnityEvent also has RemoveListener and RemoveAllListeners, this stub
        /// gives no way to take a runtime listener off again, so every listener added here keeps
        /// running on each Invoke; the same holds for UnityEvent&lt;T0&gt;.
        /// </summary>
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate d in Listeners()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate d in Listeners()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
