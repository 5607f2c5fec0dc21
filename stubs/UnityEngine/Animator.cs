// Stand-in for UnityEngine (engine not available here): animator keeping its parameters and current state, with host-registered animation events.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly List<(string state, float time, string function)> events = new List<(string, float, string)>();

        public float speed { get; set; } = 1f;
        // Stand-in extras: the state last played and the seconds spent in it (times speed).
        public string stateName { get; private set; } = "";
        public float stateTime { get; private set; }

        public void Play(string state)
        {
            if (state != stateName)
            {
                stateName = state;
                stateTime = 0f;
            }
        }

        public void CrossFade(string state, float transitionDuration)
        {
            Play(state);
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float v;
            return floats.TryGetValue(name, out v) ? v : 0f;
        }

        // Stand-in extra: an animation event; when the state has run `time` seconds, `function` is
        // sent to this object, as Unity does for an event on the state's clip.
        public void AddEvent(string state, float time, string function)
        {
            events.Add((state, time, function));
        }

        // Called by Physics.Simulate once per fixed step.
        internal void Tick(float step)
        {
            if (!enabled)
            {
                return;
            }
            float prev = stateTime;
            string state = stateName;
            stateTime += step * speed;
            foreach (var e in events.ToArray())
            {
                if (e.state == state && e.time >= prev && e.time < stateTime && stateName == state)
                {
                    gameObject.SendMessage(e.function, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
