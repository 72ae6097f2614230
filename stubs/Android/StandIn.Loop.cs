// Stand-in for the Android host: the main (UI) thread's Looper/MessageQueue, and the record of what the device showed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Threading;

namespace Android.StandIn
{
	// What the device showed or sent out (toasts, dialogs, outside intents, analytics, crashes), in order.
	public static class Recorder
	{
		static readonly List<string> _lines = new List<string>();

		// Raised (on the recording thread) for each new line; the host runner prints them.
		public static event Action<string> Recorded;

		public static void Record(string line)
		{
			lock (_lines)
				_lines.Add(line);
			Recorded?.Invoke(line);
		}

		public static IReadOnlyList<string> Lines
		{
			get { lock (_lines) return _lines.ToArray(); }
		}

		public static void Clear()
		{
			lock (_lines)
				_lines.Clear();
		}
	}

	// The one UI thread: a message loop with its own SynchronizationContext.
	public static class MainThread
	{
		static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		static readonly Thread _thread;
		static readonly OperationListener _operationListener;
		static readonly HashSet<int> _openOperations = new HashSet<int>();
		static int _pending;
		static long _lastActivity = Stopwatch.GetTimestamp();
		static readonly List<Exception> _crashes = new List<Exception>();

		// Runs whenever the queue has drained (the host settles activity lifecycles there).
		internal static event Action Drained;

		static MainThread()
		{
			_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			_thread.Start();
			_operationListener = new OperationListener();
		}

		public static SynchronizationContext Context { get; } = new LoopContext();

		public static bool IsCurrent => Thread.CurrentThread == _thread;

		static void Touch() => Interlocked.Exchange(ref _lastActivity, Stopwatch.GetTimestamp());

		public static void Post(Action action)
		{
			Interlocked.Increment(ref _pending);
			Touch();
			_queue.Add(action);
		}

		// Runs the action on the UI thread and waits for it; exceptions come back to the caller.
		public static T Invoke<T>(Func<T> func)
		{
			if (IsCurrent)
				return func();
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try { result = func(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null)
				throw new AggregateException(error.Message, error);
			return result;
		}

		public static void Invoke(Action action) => Invoke(() => { action(); return 0; });

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(Context);
			foreach (var action in _queue.GetConsumingEnumerable())
			{
				Run(action);
				if (Interlocked.Decrement(ref _pending) == 0 && Drained != null)
				{
					Interlocked.Increment(ref _pending);
					Run(() => Drained());
					Interlocked.Decrement(ref _pending);
				}
				Touch();
			}
		}

		static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				// An exception nothing caught on the main thread ends the app on a phone: record it as a crash.
				lock (_crashes)
					_crashes.Add(e);
				Recorder.Record("crash: " + e.GetType().Name + ": " + e.Message);
			}
		}

		/// <summary>
		/// Waits until the UI thread has nothing queued, every asynchronous operation begun on it (an async method's
		/// task, Task.Delay, ContinueWith) has ended, and nothing was posted for quietMs; gives up after maxMs. Throws
		/// if the app crashed meanwhile.
		/// </summary>
		public static bool WaitIdle(int quietMs = 50, int maxMs = 20000)
		{
			var start = Stopwatch.GetTimestamp();
			bool idle;
			while (!(idle = Volatile.Read(ref _pending) == 0 && OpenOperations == 0
				&& Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastActivity)).TotalMilliseconds >= quietMs)
				&& Stopwatch.GetElapsedTime(start).TotalMilliseconds < maxMs)
				Thread.Sleep(10);
			Exception crash = null;
			lock (_crashes)
			{
				if (_crashes.Count > 0)
					crash = _crashes[0];
				_crashes.Clear();
			}
			if (crash != null)
				throw new InvalidOperationException("The app crashed: " + crash.Message, crash);
			return idle;
		}

		sealed class LoopContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));
			public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
			public override SynchronizationContext CreateCopy() => this;
		}

		static int OpenOperations
		{
			get { lock (_openOperations) return _openOperations.Count; }
		}

		// The runtime's task events: an asynchronous operation begun on the UI thread (a load that the view models
		// start and nobody awaits, its HTTP request and the decoding of the reply) is open until its task has ended,
		// and an async method started here ends only once its last part has run here. An async lambda handed to
		// Task.Run (its Task.Unwrap) goes on in the background and posts nothing back: the app's delayed purchase
		// check is not waited for.
		sealed class OperationListener : EventListener
		{
			protected override void OnEventSourceCreated(EventSource source)
			{
				if (source.Name == "System.Threading.Tasks.TplEventSource")
					EnableEvents(source, EventLevel.Informational, (EventKeywords)0x8); // AsyncCausalityOperation
			}

			protected override void OnEventWritten(EventWrittenEventArgs e)
			{
				if (e.EventName == "TraceOperationBegin" && IsCurrent && (string)e.Payload[1] != "Task.Unwrap")
				{
					lock (_openOperations)
						_openOperations.Add((int)e.Payload[0]);
				}
				else if (e.EventName == "TraceOperationEnd")
				{
					lock (_openOperations)
						if (!_openOperations.Remove((int)e.Payload[0]))
							return;
					Touch();
				}
			}
		}
	}
}
