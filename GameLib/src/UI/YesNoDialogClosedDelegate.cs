/*
 * Declares a callback type that takes one bool, yesChoice, and returns nothing.
 */
namespace GameLib.UI
{
    public delegate void YesNoDialogClosedDelegate(bool yesChoice);
}
