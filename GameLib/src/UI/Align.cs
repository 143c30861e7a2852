/*
 * Enumerates horizontal alignment: left, center and right, numbered zero to two.
 */
namespace GameLib.UI
{
    public enum Align
    {
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,
    }
}
