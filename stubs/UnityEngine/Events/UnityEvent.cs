// Stand-in for UnityEngine.Events (engine not available here): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call set up in the scene (the inspector's wiring): a method name on a target object, with an
    // optional fixed argument. Kept as data so that Instantiate points the copy's call at the copy.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object objectArgument;
        public object argument;

        internal void Invoke(object[] dynamicArgs)
        {
            if (target == null)
            {
                return;
            }
            object[] args = objectArgument != null ? new object[] { objectArgument }
                : argument != null ? new object[] { argument } : dynamicArgs;
            MethodInfo m = Find(args.Length);
            if (m == null && args.Length > 0)
            {
                args = new object[0];
                m = Find(0);
            }
            if (m == null)
            {
                throw new MissingMethodException(target.GetType().Name, methodName);
            }
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        MethodInfo Find(int count)
        {
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                // A method is picked by name and parameter count alone, taking the first such
                // method reflection returns; Unity's persistent calls also match the parameter
                // types recorded with the call.
                if (m.Name == methodName && m.GetParameters().Length == count)
                {
                    return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        protected List<Delegate> calls = new List<Delegate>();

        // Host wiring: the scene's persistent listener, optionally with a fixed argument.
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            PersistentCall c = new PersistentCall { target = target, methodName = methodName };
            if (argument is Object o)
            {
                c.objectArgument = o;
            }
            else
            {
                c.argument = argument;
            }
            persistentCalls.Add(c);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        protected Delegate[] Begin(object[] dynamicArgs)
        {
            foreach (PersistentCall c in persistentCalls.ToArray())
            {
                c.Invoke(dynamicArgs);
            }
            return calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            calls.Remove(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in Begin(new object[0]))
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            calls.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Begin(new object[] { arg0 }))
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
