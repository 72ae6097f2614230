// Stand-in for the Android host: Java.Lang / Java.Util bindings of Mono.Android (peer objects, strings, throwables, calendar).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
	public interface IJavaObject : IDisposable
	{
	}

	public interface IRunnable : IJavaObject
	{
		void Run();
	}

	public class Runnable : Object, IRunnable
	{
		readonly Action _handler;

		public Runnable(Action handler)
		{
			_handler = handler;
		}

		public void Run() => _handler();
	}

	// A Java peer. Its handle is a number the host hands out; GetObject finds the peer again by it.
	public class Object : IJavaObject
	{
		static readonly Dictionary<IntPtr, WeakReference<Object>> _peers = new Dictionary<IntPtr, WeakReference<Object>>();
		static long _nextHandle;
		IntPtr _handle;

		public Object() { }

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
				Register(handle);
		}

		public IntPtr Handle
		{
			get
			{
				if (_handle == IntPtr.Zero)
					Register(NewHandle());
				return _handle;
			}
		}

		internal static IntPtr NewHandle() => new IntPtr(Interlocked.Increment(ref _nextHandle));

		void Register(IntPtr handle)
		{
			_handle = handle;
			lock (_peers)
				_peers[handle] = new WeakReference<Object>(this);
		}

		/// <summary>
		/// A handle that was never registered, or whose peer was collected, gives null here, while
		/// Mono.Android creates a new peer for it.
		/// </summary>
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			lock (_peers)
				return handle != IntPtr.Zero && _peers.TryGetValue(handle, out var w) && w.TryGetTarget(out var o) ? o as T : null;
		}

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
			=> GetObject<T>(handle, transfer);

		/// <summary>
		/// Does nothing here, while Mono.Android releases the peer's JNI reference.
		/// </summary>
		public void Dispose() { }
	}

	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string _value;

		public String(string value)
		{
			_value = value ?? "";
		}

		public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		public override string ToString() => _value;
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message) { }
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}
}

namespace Java.Util
{
	public enum CalendarField
	{
		HourOfDay = 11, Minute = 12
	}

	// The device clock (local time).
	public class Calendar : Java.Lang.Object
	{
		readonly DateTime _time = DateTime.Now;

		public static Calendar Instance => new Calendar();

		/// <summary>
		/// Only two fields are told apart here: any field but HourOfDay gives the minute, unlike
		/// java.util.Calendar, which reads each field.
		/// </summary>
		public int Get(CalendarField field) => field == CalendarField.HourOfDay ? _time.Hour : _time.Minute;
	}
}
