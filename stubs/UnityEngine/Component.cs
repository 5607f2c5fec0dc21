// Stand-in for UnityEngine (engine not available here): Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (ReferenceEquals(gameObject, null) || !awoken || destroyed || !gameObject.activeInHierarchy) return;
                if (value && !enableCalled)
                {
                    enableCalled = true;
                    Engine.Send(this, "OnEnable", null);
                }
                else if (!value && enableCalled)
                {
                    enableCalled = false;
                    Engine.Send(this, "OnDisable", null);
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = this;
            co.root = routine;
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Run(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            // A name that matches no method makes the lookup give null, so Invoke here throws
            // NullReferenceException; Unity instead logs an error that the coroutine couldn't be
            // started.
            IEnumerator e = Engine.FindMethod(GetType(), methodName).Invoke(this, null) as IEnumerator;
            Coroutine co = StartCoroutine(e);
            if (co != null) co.methodName = methodName;
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) Engine.Finish(routine);
        }

        public void StopCoroutine(IEnumerator routine) { StopWhere(c => c.root == routine); }
        public void StopCoroutine(string methodName) { StopWhere(c => c.methodName == methodName); }
        public void StopAllCoroutines() { StopWhere(c => true); }

        void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in Engine.coroutines.ToArray())
            {
                if (c.owner == this && match(c)) Engine.Finish(c);
            }
        }
    }
}
