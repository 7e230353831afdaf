/*
 * Holds a seconds count and a fraction in microseconds; ToString joins them with a dot unpadded,
 * so seconds 1, fraction 5000 prints "1.5000".
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal sealed class FractionalTimestamp {

    public readonly int Seconds;
    public readonly int Fraction;

    public FractionalTimestamp(int seconds, int fraction) {
      this.Seconds = seconds;
      this.Fraction = fraction;
    }

    public override string ToString() {
      return this.Seconds + "." + this.Fraction;
    }
  }
}
