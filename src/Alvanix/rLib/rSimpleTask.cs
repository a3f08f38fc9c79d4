using System;
using System.Collections.Generic;
using System.Threading;

namespace Alvanix.rLib
{
	/// <summary>
	/// Runs registered work one piece at a time on a background thread, lower priority values
	/// first, equal ones in order of registration.
	/// </summary>
	public class rSimpleTask
	{
		static rSimpleTask _instance;

		public static rSimpleTask I
		{
			get
			{
				if (_instance == null) _instance = new rSimpleTask();
				return _instance;
			}
		}

		public static void CreateInstance()
		{
			if (_instance == null) _instance = new rSimpleTask();
		}

		/// <summary>Drops the work not yet started and waits for the running one.</summary>
		public static void DestroyInstance()
		{
			if (_instance == null) return;
			_instance.Stop();
			_instance = null;
		}

		static int _working;

		/// <summary>Counts background work (tasks and table loads) from its start to its end.</summary>
		internal static void Begin() { Interlocked.Increment(ref _working); }
		internal static void End() { Interlocked.Decrement(ref _working); }

		/// <summary>
		/// Waits until no background work is left. The frame loop calls it before each frame, so a
		/// load takes the same frames on every machine and an input file gives the same run.
		/// </summary>
		public static void WaitIdle()
		{
			while (Volatile.Read(ref _working) > 0) Thread.Sleep(1);
		}

		PriorityQueue<Action, (int, long)> _queue = new PriorityQueue<Action, (int, long)>();
		long _count;
		bool _stop;
		Thread _thread;

		rSimpleTask()
		{
			_thread = new Thread(Run) { IsBackground = true, Name = "rSimpleTask" };
			_thread.Start();
		}

		public void Regist(int priority, Action task)
		{
			Begin();
			lock (_queue)
			{
				_queue.Enqueue(task, (priority, _count++));
				Monitor.Pulse(_queue);
			}
		}

		void Run()
		{
			while (true)
			{
				Action task;
				lock (_queue)
				{
					while (_queue.Count == 0 && !_stop) Monitor.Wait(_queue);
					if (_stop) return;
					task = _queue.Dequeue();
				}
				try
				{
					task();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("rSimpleTask: " + e);
				}
				End();
			}
		}

		void Stop()
		{
			lock (_queue)
			{
				_stop = true;
				Interlocked.Add(ref _working, -_queue.Count);
				Monitor.Pulse(_queue);
			}
			if (_thread != Thread.CurrentThread) _thread.Join();
		}
	}
}
