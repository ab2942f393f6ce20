// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent with code listeners and inspector (persistent) listeners (headless, for running the game's scripts here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events;

public delegate void UnityAction();

// A listener set in the inspector (a view's "onClick"): a method on a component, with an optional argument.
[Serializable]
public class PersistentCall
{
    public Object target;
    public string methodName;
    public Object objectArgument;
    public string argument;

    internal void Invoke()
    {
        if (Object.IsNull(target)) return;
        int n = argument == null && objectArgument == null ? 0 : 1;
        MethodInfo m = Engine.FindMethod(target.GetType(), methodName, n) ?? throw new MissingMethodException(target.GetType().Name, methodName);
        object[] args = new object[n];
        if (n == 1)
        {
            Type p = m.GetParameters()[0].ParameterType;
            args[0] = objectArgument != null ? (p.IsInstanceOfType(objectArgument) ? objectArgument : ((GameObject)objectArgument).GetComponent(p))
                : p == typeof(string) ? argument
                : p.IsEnum ? Enum.Parse(p, argument)
                : Convert.ChangeType(argument, p, CultureInfo.InvariantCulture);
        }
        try { m.Invoke(target, args); }
        catch (TargetInvocationException e) when (e.InnerException != null) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }
}

[Serializable]
public abstract class UnityEventBase
{
    [SerializeField] internal List<PersistentCall> m_PersistentCalls = new();
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    [NonSerialized] readonly List<UnityAction> calls = new();

    public void AddListener(UnityAction call) => calls.Add(call);
    // Only listeners added from code go; the inspector's (persistent) ones stay, as in Unity.
    public void RemoveAllListeners() => calls.Clear();

    // Listeners added while invoking wait for the next Invoke.
    public void Invoke()
    {
        UnityAction[] code = calls.ToArray();
        foreach (PersistentCall p in m_PersistentCalls.ToArray()) p.Invoke();
        foreach (UnityAction a in code) a?.Invoke();
    }
}
