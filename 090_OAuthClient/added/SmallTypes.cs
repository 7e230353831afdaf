using System;
using System.Collections.Generic;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>A stack of ints: E(value) pushes, E() pops, V() is true when empty, k() empties it, j() counts.</summary>
	internal sealed class IntStack
	{
		private readonly List<int> values = new List<int>();

		public void E(int value)
		{
			this.values.Add(value);
		}

		public int E()
		{
			int last = this.values[this.values.Count - 1];
			this.values.RemoveAt(this.values.Count - 1);
			return last;
		}

		public bool V()
		{
			return this.values.Count == 0;
		}

		public void k()
		{
			this.values.Clear();
		}

		public int j()
		{
			return this.values.Count;
		}
	}

	/// <summary>The kind of content that Redactor hides values in.</summary>
	internal enum QfQ
	{
		PLAIN_TEXT,
		TEXT,
		JSON,
		XML,
		KEY_VALUE
	}

	/// <summary>What a date-time text held once parsed (DateTimeFields.Kind).</summary>
	internal enum kk
	{
		None,
		Date,
		Time,
		DateTime,
		DateTimeTz,
		Error
	}

	/// <summary>The errors of the OAuth flows.</summary>
	internal static class OAuthMessages
	{
		public static Exception CreateException(string code, string message, object[] args)
		{
			return ErrorFactory.Y(code, message, args);
		}
	}

	/// <summary>A row value that cannot be read (a result set's GetValue); readers take it as no value.</summary>
	internal sealed class RowReadException : Exception
	{
		public RowReadException(string message) : base(message)
		{
		}
	}
}
