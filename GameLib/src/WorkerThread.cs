using System.Threading;

namespace GameLib
{
    /// <summary>
    /// One long-lived thread that runs one job per startWork call. Two AutoResetEvents hand the
    /// work over and report completion.
    /// </summary>
    public class WorkerThread
    {
        private AutoResetEvent mStartWork;
        private AutoResetEvent mWorkFinished;

        private WorkerThreadMethod mWorkerMethod;
        private object mArg;
        private bool mExit;

        public WorkerThread(int processorAffinity)
        {
            mStartWork = new AutoResetEvent(false);
            mWorkFinished = new AutoResetEvent(false);

            new Thread(delegate()
            {
                Thread.CurrentThread.SetProcessorAffinity(processorAffinity);
                while (true)
                {
                    // Two startWork calls made before the thread wakes collapse into one run,
                    // using the later method and argument.
                    mStartWork.WaitOne();
                    if (mExit)
                    {
                        return;
                    }
                    mWorkerMethod(mArg);
                    mWorkFinished.Set();
                }
            }).Start();
        }

        /**
         * the given workerMethod is executed in some given thread<p>
         * the argument arg has to be given with that call
         */
        public void startWork(WorkerThreadMethod workerMethod, object arg)
        {
            mWorkerMethod = workerMethod;
            mArg = arg;
            // Clears a finish signal left over from an earlier job, so waitForFinish waits for
            // this job.
            mWorkFinished.Reset();
            mStartWork.Set();
        }

        /**
         * blocks the executing thread until the given thread has finished execution
         */
        public void waitForFinish()
        {
            mWorkFinished.WaitOne();
        }

        /**
         * necessary to end the given thread!<p>
         * if not called the given thread will run (theoretically) forever.
         */
        public void exit()
        {
            // A job that is already running finishes first.
            mExit = true;
            mStartWork.Set();
        }
    }
}
