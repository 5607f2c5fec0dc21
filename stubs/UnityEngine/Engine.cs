// Stand-in for UnityEngine (engine not available here): player loop driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool inFrame;
        static int building;
        static float fixedAccumulator;

        public static event Action OnReset;

        public static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed) yield return go;
            }
        }

        // One frame; `input` is the event system's part, run in the Update phase as Unity's EventSystem does.
        public static void Step(float deltaTime, Action input = null)
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.unscaledTime += deltaTime;
            // realtimeSinceStartup advances by the host's deltaTime rather than the wall clock as
            // in Unity, so WaitForSecondsRealtime follows the stepped time.
            Time.realtimeSinceStartup += deltaTime;
            float dt = deltaTime * Time.timeScale;
            float frameTime = Time.time + dt;
            Time.time = frameTime;
            Time.deltaTime = dt;
            SceneManager.RunPending(true);
            RunStarts();

            float fdt = Time.fixedDeltaTime;
            fixedAccumulator += dt;
            // No cap like Unity's Time.maximumDeltaTime limits the step, so one long deltaTime
            // runs every fixed step it covers in a single frame.
            while (fdt > 0f && fixedAccumulator >= fdt - 1e-5f)
            {
                fixedAccumulator -= fdt;
                Time.fixedTime += fdt;
                Time.time = Time.fixedTime;
                Time.deltaTime = fdt;
                Broadcast("FixedUpdate");
                Physics.Simulate(fdt);
            }

            Time.time = frameTime;
            Time.deltaTime = dt;
            RunStarts();
            if (input != null) input();
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            SceneManager.RunPending(false);
            Input.EndFrame();
            inFrame = false;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentT == null) DestroyNow(go);
            }
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            fixedAccumulator = 0f;
            inFrame = false;
            building = 0;
            Time.Reset();
            Input.Clear();
            SceneManager.Clear();
            PlayerPrefs.Load();
            Application.ClearLogHandlers();
            if (OnReset != null) OnReset();
        }

        // Runs a scene builder the way a scene loads: Awake/OnEnable wait until it returns, so fields set
        // by the builder are in place, then every active object is woken in hierarchy order.
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building > 0) return;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parentT, null) && go.activeInHierarchy) Activate(go);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name), out found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        internal static bool Send(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                // Any message whose method returns IEnumerator is started as a coroutine here,
                // including Update or Awake; Unity does this only for some messages such as Start
                // and refuses a coroutine Update.
                if (routine != null && mb != null && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, message, null);
            }
        }

        static void RunStarts()
        {
            if (pendingStart.Count == 0) return;
            foreach (Behaviour b in pendingStart.ToArray())
            {
                if (b.destroyed)
                {
                    pendingStart.Remove(b);
                }
                else if (b.isActiveAndEnabled)
                {
                    pendingStart.Remove(b);
                    b.started = true;
                    Send(b, "Start", null);
                }
            }
        }

        internal static void Awaken(Behaviour b)
        {
            if (b.destroyed || building > 0) return;
            if (!b.awoken)
            {
                b.awoken = true;
                pendingStart.Add(b);
                Send(b, "Awake", null);
            }
            if (b.isEnabled && !b.enableCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enableCalled = true;
                Send(b, "OnEnable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy || go.destroyed) return;
                if (c is Behaviour) Awaken((Behaviour)c);
            }
            foreach (Transform ch in go.transform.children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (ch.gameObject.activeSelf) Activate(ch.gameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null) continue;
                if (b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
                if (b.enableCalled)
                {
                    b.enableCalled = false;
                    Send(b, "OnDisable", null);
                }
            }
            foreach (Transform ch in go.transform.children.ToArray())
            {
                if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                if (go.dying) return;
                bool was = go.activeInHierarchy;
                go.dying = true;
                if (was) Deactivate(go);
                Kill(go);
                Transform p = go.transform.parentT;
                if (!ReferenceEquals(p, null)) p.children.Remove(go.transform);
            }
            else if (o is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            }
            else if (o is Component)
            {
                Component c = (Component)o;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    if (b is MonoBehaviour) ((MonoBehaviour)b).StopAllCoroutines();
                    if (b.enableCalled)
                    {
                        b.enableCalled = false;
                        Send(b, "OnDisable", null);
                    }
                    if (b.awoken) Send(b, "OnDestroy", null);
                }
                Forget(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken && !b.destroyed) Send(b, "OnDestroy", null);
            }
            foreach (Transform ch in go.transform.children.ToArray()) Kill(ch.gameObject);
            foreach (Component c in go.components) Forget(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            Behaviour b = c as Behaviour;
            if (ReferenceEquals(b, null)) return;
            behaviours.Remove(b);
            MonoBehaviour mb = b as MonoBehaviour;
            if (ReferenceEquals(mb, null)) return;
            coroutines.RemoveAll(co =>
            {
                if (!ReferenceEquals(co.owner, mb)) return false;
                co.done = true;
                return true;
            });
        }

        static void RunDestroys()
        {
            if (pendingDestroy.Count == 0) return;
            foreach (KeyValuePair<Object, float> d in pendingDestroy.ToArray())
            {
                if (d.Value > Time.time) continue;
                pendingDestroy.Remove(d);
                DestroyNow(d.Key);
            }
        }

        internal static void Run(Coroutine co)
        {
            co.frame = Time.frameCount;
            co.wait = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                co.wait = y;
                return;
            }
        }

        internal static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || !Ready(co, endOfFrame)) continue;
                Run(co);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.frame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }
    }
}
