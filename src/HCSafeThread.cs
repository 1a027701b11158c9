/*
 * Runs delegates on new threads and returns the started Thread so callers can join or inspect it.
 * StartSTA asks for a single-threaded apartment, which clipboard, drag-and-drop and Windows Forms
 * dialogs require, but it does not check whether the request succeeded.
 */
using System.Threading;

namespace PeldeLia
{
    public class HCSafeThread
    {
        public static Thread Start(VEmpty Del)
        {
            Thread MyThread = new Thread(new ThreadStart(Del));
            MyThread.Start();
            return MyThread;
        }
        public static Thread Start(VObject Del, object Value)
        {
            Thread MyThread = new Thread(new ParameterizedThreadStart(Del));
            MyThread.Start(Value);
            return MyThread;
        }
		public static Thread StartSTA(VObject Del, object Value)
		{
			Thread MyThread = new Thread(new ParameterizedThreadStart(Del));
			MyThread.TrySetApartmentState(ApartmentState.STA);
			MyThread.Start(Value);
			return MyThread;
		}
        public static void Sleep(int Milliseconds)
        {
            System.Threading.Thread.Sleep(Milliseconds);
        }
    }
}
