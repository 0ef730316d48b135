/*
 * Turns pointer presses on a UI object into named events that go through two static
 * name-to-callback tables shared by every ButtonEvent instance: one for parameterless callbacks
 * and one for callbacks that take stringParam. The pointer handlers and the optional Escape key
 * all lead into SendEvent. SendEvent plays the click sound, then dispatches either at once or
 * after triggerDelay through a coroutine. SendEventDo picks the table by whether stringParam is
 * empty. Listeners register by name through the static AddEventListener overloads, and an event
 * with no registered callback is silently dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class ButtonEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public string pointerDown;						//按下时事件，空则不发布
    public string pointerUp;						//离开时事件，空则不发布
    public string pointerClick;						//点击时事件，空则不发布

    /// <summary>
    /// The table is chosen at dispatch time, so with a delay the value used is the one current when
    /// the delay ends.
    /// </summary>
    public string stringParam;						//一个string参数，空则发布0参数的事件，非空则发布1参数的事件
    public AudioClip sound;							//点击声音，为空则不播放  
    public float triggerDelay;						//触发延时，0则没有延时
    /// <summary>
    /// Multiplies the scale captured on first press, so 1.05 on a scale of (1,1,1) gives
    /// (1.05,1.05,1.05) while held.
    /// </summary>
    public float changeScale = 1.05f;				//点击后放大的比例

    public bool keyBack;							//ESC键返回

    /// <summary>
    /// When false, presses neither scale the object nor send events, but OnPointerUp still restores
    /// the captured scale; the Escape key path does not check this flag.
    /// </summary>
    internal bool isActive = true;					//是否处于激活，可以使用脚本设置  

    private Transform trans;
    private Vector3 defaultScale;
    
    /// <summary>
    /// Static, so listeners are shared by all buttons and stay until removed or cleared by
    /// ClearAllEventListener; each name maps to exactly one callback.
    /// </summary>
    private static Dictionary<string, ButtonEventDelegate0> eventBuffer0 = new Dictionary<string, ButtonEventDelegate0>();
    private static Dictionary<string, ButtonEventDelegate1> eventBuffer1 = new Dictionary<string, ButtonEventDelegate1>();

    void Awake()
    {
        trans = transform;
    }

    void Update()
    {
        // Every enabled button with keyBack set reacts to Escape, sending all its non-empty event
        // names in down, up, click order, each with its own sound and delay.
        if (keyBack && Input.GetKeyDown(KeyCode.Escape))
        {
            if (!string.IsNullOrEmpty(pointerDown))
            {
                SendEvent(pointerDown);
            }

            if (!string.IsNullOrEmpty(pointerUp))
            {
                SendEvent(pointerUp);
            }

            if (!string.IsNullOrEmpty(pointerClick))
            {
                SendEvent(pointerClick);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The resting scale is captured lazily on the first press rather than in Awake; the zero
        // check means it is read once and reused afterwards.
        if (defaultScale == Vector3.zero) { defaultScale = trans.localScale; }

        if (isActive)
        {
            trans.localScale = defaultScale * changeScale;

            if (!string.IsNullOrEmpty(pointerDown))
            {
                SendEvent(pointerDown);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        trans.localScale = defaultScale;

        if (isActive && !string.IsNullOrEmpty(pointerUp))
        {
            SendEvent(pointerUp);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isActive && !string.IsNullOrEmpty(pointerClick))
        {
            SendEvent(pointerClick);
        }
    }

    //发布按钮事件，根据参数位数调用
    private void SendEvent(string eventName)
    {  
        if (sound)
        {
            SoundPlayer.PlayClipAtPoint(sound, Vector3.zero);
        }

        // Delayed sends run as a coroutine on this component, so the sound plays immediately but
        // the callback fires triggerDelay seconds later.
        if (triggerDelay > 0)
        {
            StartCoroutine(SendEventIEnumerator(eventName));
        }
        else
        {
            SendEventDo(eventName);
        }
    }

    //触发器延时
    IEnumerator SendEventIEnumerator(string eventName)
    {
        yield return new WaitForSeconds(triggerDelay);
        SendEventDo(eventName);
    }

    //执行事件
    private void SendEventDo(string eventName)
    {
        // An empty stringParam uses the parameterless table, otherwise only the one-argument table
        // is looked up, so a name registered only in the other table does nothing.
        if (string.IsNullOrEmpty(stringParam))
        {
            if (eventBuffer0.ContainsKey(eventName))
            {
                eventBuffer0[eventName]();
            }
        }
        else
        {
            if (eventBuffer1.ContainsKey(eventName))
            {
                eventBuffer1[eventName](stringParam);
            }
        }
    }



    //添加监听方法，根据参数位数调用
    public static void AddEventListener(string eventName, ButtonEventDelegate0 callback)
    {
        // Registering a name again replaces the earlier callback instead of combining them.
        if (!eventBuffer0.ContainsKey(eventName))
        {
            eventBuffer0.Add(eventName, callback);
        }
        else
        {
            eventBuffer0[eventName] = callback;
        }
    }

    //添加监听方法，根据参数位数调用
    public static void AddEventListener(string eventName, ButtonEventDelegate1 callback)
    {
        if (!eventBuffer1.ContainsKey(eventName))
        {
            eventBuffer1.Add(eventName, callback);
        }
        else
        {
            eventBuffer1[eventName] = callback;
        }
    }

    //移除监听方法，根据参数位数调用
    public static void RemoveEventListener(string eventName, ButtonEventDelegate0 callback)
    {
        if (eventBuffer0.ContainsKey(eventName))
        {
            eventBuffer0.Remove(eventName);
        }
    }

    //移除监听方法，根据参数位数调用
    public static void RemoveEventListener(string eventName, ButtonEventDelegate1 callback)
    {
        if (eventBuffer1.ContainsKey(eventName))
        {
            eventBuffer1.Remove(eventName);
        }
    }

    //注销所有事件
    public static void ClearAllEventListener()
    {
        eventBuffer0.Clear();
        eventBuffer1.Clear();
    }
}
