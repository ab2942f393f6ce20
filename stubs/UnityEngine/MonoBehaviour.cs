// Stand-in for Unity's MonoBehaviour, coroutines, Invoke and the yield instructions (headless, for running the game's scripts here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool awoken, started, onEnabled;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    // Private methods count too, as in Unity.
    public Coroutine StartCoroutine(string methodName)
    {
        var m = Engine.FindMethod(GetType(), methodName, 0);
        if (m != null) return Engine.StartCoroutine(this, Engine.Call(this, m) as IEnumerator);
        Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
        return null;
    }

    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
    public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
}

public class YieldInstruction { }

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal Stack<IEnumerator> stack = new();
    internal object wait;
    internal float resumeAt;
    internal int yieldFrame;
    internal bool done;
}

// A scene load in progress (Application.LoadLevelAsync): progress rises over a few frames, then the scene loads.
public class AsyncOperation : YieldInstruction
{
    internal string level;
    internal int frames;
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
}
