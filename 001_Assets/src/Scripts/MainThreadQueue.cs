using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading;

namespace com.pellano.slingo
{
    /// <summary>
    /// Class to queue actions and execute them on Unity's main thread.
    /// Use case is for forcing actions onto Unity's main thread, as it's not
    /// always safe to do on your reader/writer threads.
    /// 
    /// Warning: Keep the actions short.
    /// </summary>
    public class MainThreadQueue : MonoBehaviour
    {
        private Mutex mutex = new Mutex();
        private int queueNum = 0;
        private Queue<Action>[] actions = new Queue<Action>[2];

        public static MainThreadQueue Instance;
        private static bool isInitialized = false;

        private MainThreadQueue()
        {
            actions[0] = new Queue<Action>();
            actions[1] = new Queue<Action>();
        }

        /// <summary>
        /// Call the method to initialize the singleton before use.
        /// </summary>
        public static void Initialize()
        {
            if (!isInitialized)
            {
                var thing = new GameObject("MainThreadQueue");
                thing.AddComponent<MainThreadQueue>();
                // Keeps the queue alive across scene loads so queued actions still run.
                DontDestroyOnLoad(thing);
                Instance = thing.GetComponent<MainThreadQueue>();
                isInitialized = true;
            }
        }

        /// <summary>
        /// Queues the action to be executed on Unity's main thread.
        /// </summary>
        public void QueueAction(Action action)
        {
            mutex.WaitOne();
            actions[queueNum].Enqueue(action);
            mutex.ReleaseMutex();
        }

        void Update()
        {
            mutex.WaitOne();
            int runNum = queueNum;
            // Flips between 0 and 1. With queueNum at 0, this frame runs queue 0, and anything
            // queued meanwhile, even by these actions, goes to queue 1 and runs next frame.
            queueNum ^= 1;
            mutex.ReleaseMutex();

            foreach (Action action in actions[runNum])
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // One failing action is logged and the rest of the batch still runs.
                    Debug.LogException(ex);
                }
            }
            // The batch is cleared even if an action threw, so failed actions are not retried.
            actions[runNum].Clear();
        }
    }
}
