// Stand-in for the Android ad / billing plug-ins (Android Native): the self-creating singleton component they build on.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;
        readonly List<KeyValuePair<int, Action>> _later = new List<KeyValuePair<int, Action>>();

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
                return _instance;
            }
        }

        // The plug-ins answer from the device on later frames; the stand-in queues its answers.
        protected void Later(int frames, Action a) { _later.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, a)); }

        protected void Update()
        {
            var due = _later.FindAll(p => p.Key <= Time.frameCount);
            _later.RemoveAll(p => p.Key <= Time.frameCount);
            foreach (var p in due) p.Value();
        }
    }
}
