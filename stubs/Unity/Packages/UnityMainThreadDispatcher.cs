// Stand-in for PimDeWitte's UnityMainThreadDispatcher: a scene object that runs, in its Update on
// the main thread, the actions that other threads queue; it lives on across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PimDeWitte.UnityMainThreadDispatcher
{
    public class UnityMainThreadDispatcher : MonoBehaviour
    {
        static UnityMainThreadDispatcher s_Instance;
        static readonly Queue<Action> s_Queue = new Queue<Action>();

        /// <summary>The scene's dispatcher; without one in the scene there is nothing to run the
        /// queue, and this throws.</summary>
        public static UnityMainThreadDispatcher Instance()
        {
            if (s_Instance == null)
                throw new Exception("UnityMainThreadDispatcher: no dispatcher object in the scene.");
            return s_Instance;
        }

        public void Enqueue(Action action)
        {
            lock (s_Queue) s_Queue.Enqueue(action);
        }

        void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        void Update()
        {
            while (true)
            {
                Action action;
                lock (s_Queue)
                {
                    if (s_Queue.Count == 0) return;
                    action = s_Queue.Dequeue();
                }
                action();
            }
        }

        void OnDestroy()
        {
            if (s_Instance == this) s_Instance = null;
        }
    }
}
