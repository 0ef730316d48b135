/*
 * Keeps a process-wide static registry of callbacks keyed by event name, split into two tables:
 * one for callbacks with no arguments and one for callbacks taking an object array. Listeners are
 * added or removed per name, and a name can be cleared from both tables at once. SendEvent looks
 * the name up in both tables, calling the no-argument callbacks first and then passing its
 * arguments to the others.
 */
using System.Collections.Generic;


public class EventManager
{
    //key为事件名,list为方法列表
    private static Dictionary<string, List<Delegate0>> eventBuffer0 = new Dictionary<string, List<Delegate0>>();

    private static Dictionary<string, List<Delegate1>> eventBuffer1 = new Dictionary<string, List<Delegate1>>();

    public static void AddEventListener(string eventName, Delegate0 callback)
    {
        //如果没注册过本类型的事件
        if (!eventBuffer0.ContainsKey(eventName))
        {
            eventBuffer0.Add(eventName, new List<Delegate0>());
        }
        List<Delegate0> funList = eventBuffer0[eventName];
        // Delegate equality turns a second registration of the same method on the same target into
        // a no-op, so each callback fires at most once per send.
        if (!funList.Contains(callback))
        {
            funList.Add(callback);
        }
    }

    public static void AddEventListener(string eventName, Delegate1 callback)
    {
        //如果没注册过本类型的事件
        if (!eventBuffer1.ContainsKey(eventName))
        {
            eventBuffer1.Add(eventName, new List<Delegate1>());
        }
        List<Delegate1> funList = eventBuffer1[eventName];
        if (!funList.Contains(callback))
        {
            funList.Add(callback);
        }
    }

    public static void RemoveEventListener(string eventName, Delegate0 callback)
    {
        if (eventBuffer0.ContainsKey(eventName))
        {
            List<Delegate0> funList = eventBuffer0[eventName];
            if (funList.Contains(callback))
            {
                // Removing the last callback leaves an empty list under the name, and SendEvent
                // then loops zero times for it.
                funList.Remove(callback);
            }
        }
    }

    public static void RemoveEventListener(string eventName, Delegate1 callback)
    {
        if (eventBuffer1.ContainsKey(eventName))
        {
            List<Delegate1> funList = eventBuffer1[eventName];
            if (funList.Contains(callback))
            {
                funList.Remove(callback);
            }
        }
    }

    public static void ClearEventListener(string eventName)
    {
        if (eventBuffer0.ContainsKey(eventName))
        {
            eventBuffer0.Remove(eventName);
        }
        if (eventBuffer1.ContainsKey(eventName))
        {
            eventBuffer1.Remove(eventName);
        }
    }

    public static void ClearAllEventListener()
    {
        eventBuffer0.Clear();
        eventBuffer1.Clear();
    }

    public static void SendEvent(string eventName, params object[] args)
    {
        if (eventBuffer0.ContainsKey(eventName))
        {
            List<Delegate0> funList = eventBuffer0[eventName];
            // Count is read on every pass, so a callback added to this event during dispatch also
            // runs in the same send.
            for (int i = 0; i < funList.Count; i++)
            {
                funList[i]();
            }
        }
        if (eventBuffer1.ContainsKey(eventName))
        {
            List<Delegate1> funList = eventBuffer1[eventName];
            for (int i = 0; i < funList.Count; i++)
            {
                funList[i](args);
            }
        }
    }
}
