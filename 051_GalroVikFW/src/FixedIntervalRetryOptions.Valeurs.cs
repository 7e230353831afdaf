using System.Text;

internal readonly partial struct FixedIntervalRetryOptions
{
    /// <summary>Time between two attempts (ms).</summary>
    public int Interval => _interval;

    /// <summary>Total time after which no attempt is started (ms).</summary>
    public int Timeout => _timeout;

    // Stand-in for the member printer of ToString, whose labels are hidden strings (StringLookup):
    // called signature only, it prints nothing.
    private bool apz(StringBuilder builder) => false;
}
