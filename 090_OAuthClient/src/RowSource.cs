/*
 * A row cursor. Callers call MoveNext until it returns false, read fields by the index that
 * GetOrdinal returns, and call Close when done.
 */
using System;
using OAuthClient;
using MelmeTro;

namespace OAuthClient {
	internal abstract class RowSource {
		public abstract bool MoveNext();
		public abstract String[] GetColumnNames();
		public abstract String[] GetKeyColumnNames();
		public abstract int GetOrdinal(String argColName);
		public abstract int GetFieldCount();
		public abstract bool HasValue(int argColIndex);
		public abstract String GetString(int argColIndex);
		public abstract int ReadBytes(int argColIndex, byte[] argBuffer, int argBufferIndex, int argCount);
		public abstract void Close();
	}
}
