using System.Collections;
using UnityEngine;

namespace TelmeVan.Core
{
    /// <summary>
    /// Runs coroutines for code that has no MonoBehaviour of its own, on a hidden object that survives scene loads.
    /// </summary>
    public class Coroutiner : MonoBehaviour
    {
        private static Coroutiner host;

        public static new Coroutine StartCoroutine(IEnumerator routine)
        {
            if (host == null)
            {
                GameObject go = new GameObject("Coroutiner");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                host = go.AddComponent<Coroutiner>();
            }
            return ((MonoBehaviour)host).StartCoroutine(routine);
        }
    }
}
