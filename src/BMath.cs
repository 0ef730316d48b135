/*
 * Line helpers: the slope k and intercept b (y = k * x + b) of the line through two points.
 */
public class BMath
{
    public struct KB
    {
        public float k;
        public float b;
    }

    public static KB GetKB(float x1, float y1, float x2, float y2)
    {
        KB kb;
        kb.k = (y2 - y1) / (x2 - x1);
        kb.b = y1 - kb.k * x1;
        return kb;
    }
}
