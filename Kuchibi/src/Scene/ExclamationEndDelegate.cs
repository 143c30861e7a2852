namespace Kuchibi.Scene
{
    /// <summary>
    /// Delegate type for the method to be called when an exclamation is finished.
    /// </summary>
    public delegate void ExclamationEndDelegate();
}
