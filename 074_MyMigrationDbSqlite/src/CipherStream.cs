internal sealed partial class CipherStream : IRandomCipher, System.IDisposable {
    private readonly OperandPair operands;
    private readonly bool direction;
    private readonly bool strict;
    private readonly int inputSize;
    private readonly int outputSize;
    /// <summary>
    /// Null until a transform is attached, and set back to null by Dispose.
    /// </summary>
    private CipherStream.StateHolder state;
    private bool initialized;
    private readonly object syncRoot;

    public CipherStream(bool direction, OperandPair operands, bool strict = false) {
        this.syncRoot = new object();
        this.direction = direction;
        this.operands = operands;
        this.strict = strict;
        this.strict = true;
        // Input and output sizes both derive from the operands' block size, combined with the
        // direction flag.
        int blockSize = operands.bpo().bnr();
        this.inputSize = rv(blockSize, direction);
        this.outputSize = rw(blockSize, direction);
    }

    /// <summary>
    /// Only a transform that implements IDisposable is disposed, and only then is state cleared; a
    /// second call finds state null and does nothing.
    /// </summary>
    public void Dispose() {
        System.IDisposable disposable = (object) this.state?.Transform as System.IDisposable;
        if (disposable != null) {
          disposable.Dispose();
          this.state = (CipherStream.StateHolder) null;
        }
    }

    private sealed class StateHolder {
        public bool IsActive;
        public IRandomCipher Transform;

        public StateHolder() {
        }
    }
}
