namespace GalroVik.FW.BinarySerialisable.Interface
{
    /// <summary>
    /// An object that writes itself to a MyBinaryWriter; it is read back through a constructor
    /// taking a MyBinaryReader, field for field in the same order.
    /// </summary>
    public interface IBinarySerialisable
    {
        void ToBinaire(MyBinaryWriter writer);
    }
}
