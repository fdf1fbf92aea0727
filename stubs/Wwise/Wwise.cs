// Stand-in for Audiokinetic Wwise's Unity integration (AK.Wwise): a sound device is not rebuilt here.
// Each object carries the name the scene gives it; every call adds a line to the engine log.
using UnityEngine;

namespace AK.Wwise
{
    public abstract class BaseType
    {
        public string name;
        protected BaseType() { }
        protected BaseType(string name) { this.name = name; }
        public override string ToString() => name;
        protected static void Log(string text) => Debug.Log("wwise: " + text);
    }

    public class Event : BaseType
    {
        public Event() { }
        public Event(string name) : base(name) { }
        public uint Post(GameObject gameObject)
        {
            Log("post " + name + " on " + gameObject.name);
            return 1;
        }
        public void Stop(GameObject gameObject) => Log("stop " + name + " on " + gameObject.name);
    }

    public class Bank : BaseType
    {
        public Bank() { }
        public Bank(string name) : base(name) { }
        public void Load() => Log("load bank " + name);
    }

    public class Switch : BaseType
    {
        public Switch() { }
        public Switch(string name) : base(name) { }
        public void SetValue(GameObject gameObject) => Log("switch " + name + " on " + gameObject.name);
    }

    public class RTPC : BaseType
    {
        public RTPC() { }
        public RTPC(string name) : base(name) { }
        public void SetValue(GameObject gameObject, float value) => Log("rtpc " + name + " = " + value.ToString("0.##") + " on " + gameObject.name);
    }
}
