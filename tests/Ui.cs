using System;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
	/// <summary>
	/// Runs a test body on a thread of its own with no context, as a program's main thread starts,
	/// and waits while pumping its messages.
	/// </summary>
	public static class Ui
	{
		public static void Run(ThreadStart body)
		{
			Exception failure = null;
			Thread thread = new Thread(delegate()
			{
				try { body(); }
				catch (Exception e) { failure = e; }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		public static bool Wait(Func<bool> condition, int milliseconds = 10000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!condition())
			{
				if (DateTime.Now > end)
					return false;
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return true;
		}

		/// <summary>
		/// A private field of a form, as its handlers see it.
		/// </summary>
		public static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(name);
		}

		static int nextPort = 41000 + Environment.TickCount % 5000;

		public static int Port()
		{
			return Interlocked.Increment(ref nextPort);
		}
	}
}
