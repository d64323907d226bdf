using System;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Runs each test body on one thread of its own, as a program's main thread, and waits while
	/// pumping its messages. One thread serves all: Mono posts to the first thread with a form.
	/// </summary>
	public static class Ui
	{
		static Ui()
		{
			// The bar reads its items from items/ under the folder it starts in.
			string tests = AppDomain.CurrentDomain.BaseDirectory;
			System.IO.Directory.SetCurrentDirectory(System.IO.Path.Combine(tests, "../../../../CommunityBar/bin", new System.IO.DirectoryInfo(tests).Parent.Name));
		}

		static Thread thread;
		static ThreadStart next;
		static Exception failure;
		static AutoResetEvent ready = new AutoResetEvent(false), done = new AutoResetEvent(false);

		public static void Run(ThreadStart body)
		{
			if (thread == null)
			{
				thread = new Thread(delegate()
				{
					// Dictionaries raise their events here, as on a program's form thread.
					SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
					while (ready.WaitOne())
					{
						try { next(); }
						catch (Exception e) { failure = e; }
						done.Set();
					}
				});
				thread.IsBackground = true;
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
			}
			next = body;
			failure = null;
			ready.Set();
			done.WaitOne();
			if (failure != null)
				throw new Exception(failure.Message, failure);
		}

		public static void Wait(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
		{
			DateTime end = DateTime.Now.AddSeconds(10);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("The wait at line " + line + " timed out.");
				Application.DoEvents();
				Thread.Sleep(10);
			}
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

		/// <summary>
		/// Calls a private handler, as its event would.
		/// </summary>
		public static object Call(object owner, string name, params object[] args)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				System.Reflection.MethodInfo method = type.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
				if (method != null)
					return method.Invoke(owner, args);
			}
			throw new MissingMethodException(name);
		}

		static int nextPort = 41000 + Environment.TickCount % 5000;

		public static int Port()
		{
			return Interlocked.Increment(ref nextPort);
		}
	}
}
