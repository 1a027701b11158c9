/*
 * Wraps a thread-pool timer that calls the delegate with null state after Due milliseconds, then
 * every Period milliseconds. A Period of -1 (Timeout.Infinite) makes it fire once.
 */
using System;
using System.Threading;


namespace PeldeLia
{
    public class HCSafeTimer : IDisposable
    {
        private System.Threading.Timer MyTimer;

        public HCSafeTimer(VObject Del, int Due, int Period)
        {
            MyTimer = new System.Threading.Timer(new System.Threading.TimerCallback(Del), null, Due, Period);
        }

        /// <summary>
        /// If Change throws, the timer is disposed, and later Change and Dispose calls do nothing.
        /// </summary>
        public void Change(int Due, int Period)
        {
            if (MyTimer != null)
            {
                try
                {
                    MyTimer.Change(Due, Period);
                }
                catch
                {
                    MyTimer.Dispose();
                    MyTimer = null;
                }
            }
        }

        public void Dispose()
        {
            if (MyTimer != null)
            {
                MyTimer.Dispose();
                MyTimer = null;
            }
        }
    }
}
