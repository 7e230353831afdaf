/*
 * Carries a retry interval and timeout as an immutable value, replacing zero or negative inputs
 * with 500 and 60000, and compares two instances field by field.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal readonly partial struct FixedIntervalRetryOptions : IEquatable<FixedIntervalRetryOptions>
{
    private readonly int _interval;
    private readonly int _timeout;

    public FixedIntervalRetryOptions(int interval, int timeout)
    {
        // Passing (0, -5) stores 500 and 60000, so both defaults apply.
        _interval = interval <= 0 ? 500 : interval;
        _timeout = timeout <= 0 ? 60000 : timeout;
    }

    public FixedIntervalRetryOptions() : this(500, 60000)
    {
    }

    public override string ToString()
    {
        var builder = new StringBuilder(StringLookup.anc(383541841));
        builder.Append(StringLookup.anc(383538181));
        // When apz returns true, a space goes before the closing brace.
        if (apz(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    public static bool operator !=(FixedIntervalRetryOptions left, FixedIntervalRetryOptions right)
    {
        return !(left == right);
    }

    public static bool operator ==(FixedIntervalRetryOptions left, FixedIntervalRetryOptions right)
    {
        // A struct side can never be null, so this goes straight to the field comparison.
        return left.Equals(right);
    }

    public override int GetHashCode()
    {
        return EqualityComparer<int>.Default.GetHashCode(_interval) * -1521134295 +
               EqualityComparer<int>.Default.GetHashCode(_timeout);
    }

    public override bool Equals(object obj)
    {
        // Null or a boxed value of another type gives false before the unboxing cast runs.
        return (obj is FixedIntervalRetryOptions) && Equals((FixedIntervalRetryOptions) obj);
    }

    public bool Equals(FixedIntervalRetryOptions other)
    {
        return EqualityComparer<int>.Default.Equals(_interval, other._interval) &&
               EqualityComparer<int>.Default.Equals(_timeout, other._timeout);
    }
}
