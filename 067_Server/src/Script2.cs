/*
 * TypedCodec leaves ReadByteCode to subclasses; CodecHeader adds a name, two flags and
 * SessionState values, whose index and count start at -1.
 */
using System.Security.Cryptography;
using MyPersistance.FW.BI;

internal abstract class TypedCodec
{
    public abstract byte ReadByteCode();

    protected TypedCodec()
    {
    }
}

internal sealed partial class CodecHeader : TypedCodec
{
    private string _name;
    private bool _isByRef;
    private bool _isNull;
    private SessionState[] _values;
    private int _currentIndex = -1;
    private int _currentValueCount = -1;

    public CodecHeader()
    {
    }
}
