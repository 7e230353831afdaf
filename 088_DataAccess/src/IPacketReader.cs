namespace DataAccess
{
	// PartialPacketStream's source and its own reading side (it implements both; its callers settle it). The name
	// IByteReader is taken by the result sets' raw-bytes interface (CanRead/ReadBytes in DataAccess.StructsAndInterfaces.cs), so
	// PartialPacketStream.cs names this one IPacketReader.
	internal interface IPacketReader
	{
		// the next byte, -1 at the end
		int ReadByte();

		// up to length bytes into output from 0; the count read, -1 at the end
		int ReadBlock(byte[] output, int length);
	}
}
