using System;
using System.Collections.Generic;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>A stack of ints: E(value) pushes, E() pops, V() is true when empty, k() empties it, j() counts.</summary>
	internal sealed partial class IntStack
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
	internal enum RedactionContentKind
	{
		PLAIN_TEXT,
		TEXT,
		JSON,
		XML,
		KEY_VALUE
	}

	/// <summary>What a date-time text held once parsed (DateTimeFields.Kind).</summary>
	internal enum DateTimeTextKind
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

namespace OAuthClient
{
	/// <summary>A last-in first-out stack (D/Push, x/Pop, Peek, P/Count).</summary>
	internal sealed class ItemStack<T>
	{
		private readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();

		public void Push(T item) { this.items.Add(item); }
		public void D(T item) { this.Push(item); }

		public T Pop()
		{
			T last = this.items[this.items.Count - 1];
			this.items.RemoveAt(this.items.Count - 1);
			return last;
		}
		public T x() { return this.Pop(); }

		public T Peek() { return this.items[this.items.Count - 1]; }

		public int Count() { return this.items.Count; }
		public int P() { return this.items.Count; }
	}
}
