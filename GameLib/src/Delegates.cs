#region Using Directives

using Microsoft.Xna.Framework;

#endregion

namespace GameLib
{
    /// <summary>
    /// A method run on a worker thread, taking a single untyped argument.
    /// </summary>
    public delegate void WorkerThreadMethod(object arg);

    /// <summary>
    /// Defines a TimerExpiredDelegate, 
    /// that is fired when a timer 
    /// has expired.
    /// </summary>
    public delegate void TimerExpiredDelegate();
}
