/*
 * Scrolls the named texture on this object's UI Image material each frame, along the axis chosen
 * by direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveImageUV : MonoBehaviour
{
    public Direction direction;

    public string textureName;
    private Material mat;
    private Vector2 offset;
    public float speed = 1;

    void Awake()
    {
        mat = GetComponent<Image>().material;
    }

    void Update()
    {
        if (direction == Direction.Vertical)
        {
            offset.y += speed * Time.deltaTime;
            // Wraps to 0 once the offset reaches 1; e.g. at speed 0.5 that is every 2 seconds.
            if (offset.y >= 1)
            {
                offset.y = 0;
            }
        }
        else
        {
            offset.x += speed * Time.deltaTime;
            if (offset.x >= 1)
            {
                offset.x = 0;
            }
        }
        mat.SetTextureOffset(textureName, offset);
    }

    public enum Direction
    {
        Vertical,
        Horizontal
    }
}
