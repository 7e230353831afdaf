// The operations name the same "statestore" object StateStore2 when they read it from a context.
global using StateStore2 = OAuthClient.StateStore;

using System.Collections;

namespace OAuthClient
{
	/// <summary>
	/// What a connection or a script context keeps by name between operations (token lists, iterators, stored
	/// values, the file utility): nmz/Get/GetObject read a value, null when absent; fd/Put/SetObject set it.
	/// </summary>
	internal sealed class StateStore
	{
		private readonly Hashtable values = Hashtable.Synchronized(new Hashtable());

		public object nmz(string key) { return this.values[key]; }

		public void fd(string key, object value) { this.values[key] = value; }

		/// <summary>Drops every value (a reset page provider forgets its iterators and tokens).</summary>
		public void nmh() { this.values.Clear(); }

		public object Get(string key) { return this.nmz(key); }

		public void Put(string key, object value) { this.fd(key, value); }

		public object GetObject(string key) { return this.nmz(key); }

		public void SetObject(string key, object value) { this.fd(key, value); }

		/// <summary>Removes the value of a key.</summary>
		public void nbQ(string key) { this.values.Remove(key); }

		public void Remove(string key) { this.nbQ(key); }
	}

	/// <summary>The file utility of a connection (its "fileutil" state), through which FileLoader opens files; Default (A) reads local files.</summary>
	internal sealed class ViewFileFormat
	{
		public static readonly ViewFileFormat Default = new ViewFileFormat();

		public static ViewFileFormat A { get { return Default; } }
	}
}
