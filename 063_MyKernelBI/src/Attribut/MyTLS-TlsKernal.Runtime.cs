// Stand-in: called signatures only of the code-virtualisation runtime (SessionHandle) whose pieces
// MyTLS-TlsKernal.cs holds. The runtime hides code it executes from a stream; no working
// interpreter is written here: every member returns its default value (README).
using System;
using System.IO;
using System.Reflection;

internal sealed partial class SessionHandle
{
	private readonly SessionContext iul = new SessionContext();

	private static bool IsSecurityCheckEnabled() => default;

	private static string GetContextName(SessionContext context) => string.Empty;

	private static string GetMemberDisplayName(MethodBase method) => string.Empty;

	private static Exception CreateMethodAccessException(string context, string name) => new MethodAccessException();

	private static Exception CreateFieldAccessException(string context, string name) => new FieldAccessException();

	private static Exception CreateTypeAccessException(string context, string name) => new TypeAccessException();

	private static bool DetectRestriction() => default;

	internal void Push(object value)
	{
	}

	private NodeBase Pop() => default;

	private NodeBase Resolve(MemberAccessor accessor) => default;

	private object Invoke(Stream stream, string name, object[] args, object a, object b, object c) => default;

	private sealed class SessionContext
	{
		internal bool IsTrusted() => default;
	}

	private partial struct MethodKey
	{
		private MethodBase GetMethod() => method;

		private bool GetFlag() => flag;
	}
}

internal interface NodeBase
{
	static NodeBase Create(object value, Type type) => default;

	int GetKind() => default;

	object GetValue() => default;
}

internal sealed class IntValue : NodeBase
{
	internal long GetNumber() => default;
}

internal sealed class Int32Value : NodeBase
{
	internal int GetInt32() => default;
}

internal sealed class LongValueRecord : NodeBase
{
	internal long GetInt64() => default;
}

internal sealed class DoubleWrapper : NodeBase
{
	internal double GetDouble() => default;
}

internal sealed class UInt64Value : NodeBase
{
	internal object GetRawValue() => default;
}

internal sealed class NativeIntNode : NodeBase
{
	internal void SetValue(IntPtr value)
	{
	}
}

internal sealed class BufferState
{
}

internal sealed class TextStreamReader : IDisposable
{
	public void Dispose()
	{
	}
}

internal sealed class SeekableStream : IDisposable
{
	public void Dispose()
	{
	}
}

internal sealed class PackedStats
{
}
