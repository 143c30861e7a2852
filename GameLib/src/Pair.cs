namespace GameLib
{
    /// <summary>
    /// A convenience implementation of the Java Tupel interface to use
    /// it in .NET also.
    /// </summary>
    /// <typeparam name="T1">Typ des linken Elements.</typeparam>
    /// <typeparam name="T2">Typ des rechten Elements.</typeparam>
    public class Pair<T1, T2>
    {
        /// <summary>
        /// Both elements are set only in the constructor. Equals is not overridden, so pairs
        /// compare by reference.
        /// </summary>
        private T1 mLeft;
        public T1 Left
        {
            get { return mLeft; }
        }

        private T2 mRight;
        public T2 Right
        {
            get { return mRight; }
        }

        /// <summary>
        /// Constructs a new Tupel with <tt>left</tt> as a left
        /// element and <tt>right</tt> as a right element.
        /// </summary>
        /// <param name="left">left element.</param>
        /// <param name="right">right element.</param>
        public Pair(T1 left, T2 right)
        {
            this.mLeft = left;
            this.mRight = right;
        }
    }
}
