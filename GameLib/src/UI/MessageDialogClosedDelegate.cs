/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace GameLib.UI
{
    public delegate void MessageDialogClosedDelegate();
}
