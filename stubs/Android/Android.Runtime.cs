// Stand-in for the Android host: Android.Runtime of Mono.Android (JNI handle ownership, [Register], native delegates).
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0
	}

	// Names the Java member a managed member stands for; connector names the static method giving its native delegate.
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name, string signature, string connector)
		{
			Name = name;
			Connector = connector;
		}

		public string Name { get; }
		public string Connector { get; }
	}

	public static class JNINativeWrapper
	{
		public static Delegate CreateDelegate(Delegate dlg) => dlg;
	}
}
