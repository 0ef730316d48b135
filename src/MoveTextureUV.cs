/*
 * Scrolls the main texture of this object's Renderer material along one axis, resetting the offset
 * to 0 at 1.
 */
using UnityEngine;

public class MoveTextureUV : MonoBehaviour
{
    public Direction direction;

    private Renderer render;
    private Vector2 offset;
    public float speed = 1;

    void Awake()
    {
        render = GetComponent<Renderer>();
    }

    void Update()
    {
        if (direction == Direction.Vertical)
        {
            offset.y += speed * Time.deltaTime;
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
        // Renderer.material gives this renderer its own material instance, so objects sharing the
        // material do not scroll.
        render.material.mainTextureOffset = offset;
    }

    public enum Direction
    {
        Vertical,
        Horizontal
    }
}
