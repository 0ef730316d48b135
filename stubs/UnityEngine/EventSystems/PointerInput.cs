// Stand-in for the engine's pointer input module (what StandaloneInputModule does with a mouse or a
// touch): the host's typed press, drag and release on an object become the pointer handler calls, in
// the engine's order; a pointer held on an object that is destroyed is forgotten.
// Not an engine API; the host calls it. Positions are screen pixels; without one,
// the object's position is taken (a screen-space canvas places UI at screen pixels).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        static readonly List<PointerEventData> pointers = new List<PointerEventData>();

        static int FreeId()
        {
            int id = 0;
            while (pointers.Exists(p => p.pointerId == id)) id++;
            return id;
        }

        static PointerEventData PointerOn(GameObject go)
        {
            return pointers.Find(p => p.rawPointerPress == go);
        }

        public static Vector2 ScreenPoint(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        public static PointerEventData Press(GameObject go) { return Press(go, ScreenPoint(go)); }

        // Pointer down on go: the first object up its hierarchy with a down handler gets it; that object
        // (or else the one that handles clicks) is the pressed one that later gets up and click.
        public static PointerEventData Press(GameObject go, Vector2 position)
        {
            pointers.RemoveAll(p => p.rawPointerPress == null);
            if (PointerOn(go) != null) return PointerOn(go);
            var data = new PointerEventData(EventSystem.current);
            data.pointerId = FreeId();
            data.position = data.pressPosition = position;
            data.delta = Vector2.zero;
            data.rawPointerPress = go;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            pointers.Add(data);
            return data;
        }

        // Moves the pointer held on go (pressing it first if it is not held) to position; the first move
        // begins the drag, and a drag of another object than the pressed one ends that press without click.
        public static PointerEventData Drag(GameObject go, Vector2 position)
        {
            PointerEventData data = PointerOn(go) ?? Press(go);
            data.delta = position - data.position;
            data.position = position;
            if (data.pointerDrag == null) return data;
            if (!data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
                data.eligibleForClick = false;
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.pointerPress = null;
                }
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
            return data;
        }

        // Lets go of the pointer held on go: up to the pressed object, click when it still handles clicks
        // on go and no drag happened, then the end of a drag. Returns false when nothing was held there.
        public static bool Release(GameObject go)
        {
            PointerEventData data = PointerOn(go);
            if (data == null) return false;
            pointers.Remove(data);
            data.delta = Vector2.zero;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.pointerPress = data.pointerDrag = null;
            data.dragging = false;
            return true;
        }

        public static void Tap(GameObject go)
        {
            Press(go);
            Release(go);
        }
    }
}
