/*
 * Lets a camera be driven with WASD and the mouse by reparenting it under a new "Camera Parent"
 * object that carries position and yaw, while the camera itself keeps only pitch.
 */
using UnityEngine;

public class CameraWalk : MonoBehaviour
{
    public float speed = 2f;

    private Transform trans;
    private Transform parent;

    void Awake()
    {
        trans = transform;
        // The parent copies only the camera's yaw, so Translate in the parent's local space moves
        // horizontally along the facing direction.
        parent = new GameObject("Camera Parent").transform;
        parent.position = trans.position;
        Vector3 euler = trans.eulerAngles;
        euler.x = 0;
        euler.z = 0;
        parent.eulerAngles = euler;
        trans.SetParent(parent);
        trans.localPosition = Vector3.zero;
        trans.localEulerAngles = Vector3.zero;
    }

    void Update()
    {
        // W wins over S and A over D when both are held; at speed 2 and 60 frames per second each
        // step is about 0.033 units.
        if (Input.GetKey(KeyCode.W))
        {
            parent.Translate(Vector3.forward * speed * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.S))
        {
            parent.Translate(Vector3.back * speed * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.A))
        {
            parent.Translate(Vector3.left * speed * Time.deltaTime);
        }
        else if (Input.GetKey(KeyCode.D))
        {
            parent.Translate(Vector3.right * speed * Time.deltaTime);
        }

        Vector3 euler = parent.eulerAngles;
        // Mouse X turns the parent at 100 times the axis value per second, and Mouse Y pitches the
        // camera at 50, with upward mouse movement tilting up.
        euler.y += Input.GetAxis("Mouse X") * 100 * Time.deltaTime;
        parent.eulerAngles = euler;

        euler = trans.localEulerAngles;
        euler.x -= Input.GetAxis("Mouse Y") * 50 * Time.deltaTime;
        trans.localEulerAngles = euler;
    }
}
