// Stand-in for the Unity engine (part): the host's handle on the engine (not Unity API), Time, RuntimeInitializeOnLoadMethod.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static event Action<float> Ticked;
        public static event Action Resetting;
        public static bool WebBusy => UnityWebRequest.Busy;
        public static List<GameObject> Roots => Engine.Roots;

        // Destroys every object (kept ones too) and forgets scene, time, prefs cache, pending work.
        public static void Reset()
        {
            Engine.Clear();
            Resources.Clear();
            UnityWebRequest.Clear();
            SceneManager.Clear();
            PlayerPrefs.Clear();
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Resetting?.Invoke();
        }

        public static void Boot(params Assembly[] assemblies)
        {
            var found = assemblies.SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
            foreach (var m in found.ToList())
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            UnityWebRequest.Poll();
            Engine.Frame();
            Ticked?.Invoke(dt);
        }

        public static void Broadcast(string method, params object[] args)
        {
            foreach (var m in Engine.Behaviours.ToArray())
                if (!m.destroyed && m.gameObject.activeInHierarchy) Engine.Call(m, method, args);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Unlike Unity's attribute, this one takes no load type, so Boot calls every marked method in
    /// one pass with no ordering around scene load.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
