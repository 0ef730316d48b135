/*
 * Declares a callback receiving a touch position, plus the down, move and up phases.
 */
using UnityEngine;

public delegate void TouchDelegate(Vector3 pos);

public enum TouchType {
	OnDown,
	OnMove,
	OnUp
}
