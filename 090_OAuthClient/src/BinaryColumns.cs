using System.Text;

namespace OAuthClient
{
	/// <summary>A result set that streams a binary column: whether the column streams (for a type), and its next chunk.</summary>
	internal interface IBinaryColumnSource
	{
		bool CanStreamColumn(int column, int dataType);

		bool ReadBinary(int column, out byte[] buffer, out int offset, out int length, out Encoding encoding);
	}

	/// <summary>The telemetry result set's names for the two slots (src/ResultSetBase.cs; TelemetryResultSet got the word partial).</summary>
	internal partial class TelemetryResultSet
	{
		bool IBinaryColumnSource.CanStreamColumn(int column, int dataType) { return this.CanSeekRow(column, dataType); }

		bool IBinaryColumnSource.ReadBinary(int column, out byte[] buffer, out int offset, out int length, out Encoding encoding) { return this.ReadBinaryChunk(column, out buffer, out offset, out length, out encoding); }
	}

	/// <summary>The callers' other names of the slots.</summary>
	internal static class BinaryColumnNames
	{
		public static bool CanSeekRow(this IBinaryColumnSource source, int column, int dataType) { return source.CanStreamColumn(column, dataType); }

		public static bool ReadBinaryChunk(this IBinaryColumnSource source, int column, out byte[] buffer, out int offset, out int length, out Encoding encoding) { return source.ReadBinary(column, out buffer, out offset, out length, out encoding); }
	}
}
