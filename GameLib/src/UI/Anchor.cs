namespace GameLib.UI
{
    /// <summary>
    /// The point of a frame or image that its position names, for example BOTTOM_RIGHT places the
    /// lower right corner there.
    /// </summary>
    public enum Anchor
    {
        TOP_LEFT,
        TOP_CENTER,
        TOP_RIGHT,
        LEFT,
        CENTER,
        RIGHT,
        BOTTOM_LEFT,
        BOTTOM_CENTER,
        BOTTOM_RIGHT
    }
}
