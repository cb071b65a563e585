using System;
using System.Threading;
using System.Windows.Forms;

namespace VeldeLio.Tests
{
	public delegate bool Condition();

	public static class Pump
	{
		// Runs the message loop until the condition holds or the time is up; tells whether it holds.
		public static bool Until(Condition condition, int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// Checked once more, so a condition met exactly at the deadline still counts.
			return condition();
		}

		public static void For(int milliseconds)
		{
			// A never-true condition makes Until simply pump for the whole time.
			Until(delegate { return false; }, milliseconds);
		}
	}
}
