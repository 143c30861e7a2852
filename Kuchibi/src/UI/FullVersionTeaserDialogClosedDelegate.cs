namespace Kuchibi.UI
{
    /// <summary>
    /// A delegate type for the method to be called when the full version teaser has been closed.
    /// </summary>
    /// <param name="selectedChoice">index of the selected option</param>
    public delegate void FullVersionTeaserDialogClosedDelegate(int selectedChoice);
}
