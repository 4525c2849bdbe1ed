/*
 * Hands actions from any thread to the main thread: MainFunction queues them under a lock, and
 * each Update takes the whole queue under the same lock and runs it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions handed over from SDK callbacks on the main thread, on its next Update.
/// </summary>
public class Loom : MonoBehaviour
{
    static Loom instance;
    readonly List<Action> actions = new List<Action>();

    public static Loom Instance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("Loom");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<Loom>();
        }
        return instance;
    }

    public void MainFunction(Action action)
    {
        lock (actions)
        {
            actions.Add(action);
        }
    }

    void Update()
    {
        List<Action> run;
        lock (actions)
        {
            // Running a copy outside the lock means an action queued mid-run, even by a running
            // action, waits for the next Update instead of changing the list being walked.
            run = new List<Action>(actions);
            actions.Clear();
        }
        foreach (Action action in run)
        {
            action();
        }
    }
}
