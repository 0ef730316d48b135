/*
 * The battle screen's on-screen stick. Where the pointer goes down is the stick's centre; while it
 * is dragged the knob follows (up to radius) and the registered listener gets the drag's angle
 * from the centre (radians, counter-clockwise from the right); on release the knob goes back and
 * the listener is told the stick is let go.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UGUIJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public delegate void UGUIJoystickDelegate(bool isActive, float radian);

    private static UGUIJoystickDelegate onJoystick;

    public RectTransform knob;
    //摇杆头离中心的最大距离
    public float radius = 100f;

    private Vector2 centre;

    public static void RegisterEvent(UGUIJoystickDelegate callback)
    {
        onJoystick = callback;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        centre = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 offset = eventData.position - centre;
        if (offset.magnitude > radius)
        {
            offset = offset.normalized * radius;
        }
        if (knob)
        {
            knob.anchoredPosition = offset;
        }
        if (onJoystick != null)
        {
            onJoystick(true, Mathf.Atan2(offset.y, offset.x));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (knob)
        {
            knob.anchoredPosition = Vector2.zero;
        }
        if (onJoystick != null)
        {
            onJoystick(false, 0);
        }
    }
}
