/*
 * Static shortcuts over Unity's legacy Input for a gamepad. The Press properties read GetKeyDown
 * and the Release properties read GetKeyUp on fixed joystick button numbers, so each is true only
 * in the single frame the button goes down or up and must be polled every frame from Update. The
 * two axis properties read the input manager's Horizontal and Vertical axes, which are smoothed
 * values between -1 and 1.
 */
using UnityEngine;

public class Joystick
{
    // Back
    public static bool PressBack
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton6);
        }
    }

    // Start
    public static bool PressStart
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton7);
        }
    }

    // A
    public static bool PressA
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton0);
        }
    }

    // B
    public static bool PressB
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton1);
        }
    }

    // X
    public static bool PressX
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton2);
        }
    }

    // Y
    public static bool PressY
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton3);
        }
    }

    // A
    public static bool ReleaseA
    {
        get
        {
            return Input.GetKeyUp(KeyCode.JoystickButton0);
        }
    }

    // B
    public static bool ReleaseB
    {
        get
        {
            return Input.GetKeyUp(KeyCode.JoystickButton1);
        }
    }

    // X
    public static bool ReleaseX
    {
        get
        {
            return Input.GetKeyUp(KeyCode.JoystickButton2);
        }
    }

    // Y
    public static bool ReleaseY
    {
        get
        {
            return Input.GetKeyUp(KeyCode.JoystickButton3);
        }
    }

    // L1
    public static bool PressL1
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton4);
        }
    }

    // R1
    public static bool PressR1
    {
        get
        {
            return Input.GetKeyDown(KeyCode.JoystickButton5);
        }
    }

    // Left Stick X
    public static float AxisX
    {
        get
        {
            return Input.GetAxis("Horizontal");
        }
    }

    // Left Stick Y
    public static float AxisY
    {
        get
        {
            return Input.GetAxis("Vertical");
        }
    }
}
