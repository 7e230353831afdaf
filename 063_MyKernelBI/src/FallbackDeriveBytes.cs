using System;
using System.Security.Cryptography;

/// <summary>
/// Derives key material from a password, a salt and an iteration count.
/// 
/// The class tries to use the Rfc2898DeriveBytes implementation, which can result in
/// exceptions (e.g. there are a lot of policies that prevent the use of PFX/PKCS#12).
/// When an exception is raised, the class falls back to a manual derivation 
/// implementation.
/// </summary>
internal sealed class FallbackDeriveBytes : DeriveBytes
{

    // set once the .NET Framework Rfc2898DeriveBytes class has failed
    private static volatile bool rfc2898Failed;

    // the implementation actually in use
    private System.Security.Cryptography.DeriveBytes implementation;

    // initial data used for derivation
    private readonly byte[] password;
    /// <summary>
    /// The salt and iteration count are kept so the fallback can be rebuilt later with the same
    /// inputs as the first implementation.
    /// </summary>
    private readonly byte[] salt;
    private readonly int iterations;

    /// <summary>
    /// Instantiate the object with a password, salt, and iteration count.
    /// </summary>
    /// <param name="password">password used for derivation</param>
    /// <param name="salt">a cryptographic salt</param>
    /// <param name="iterations">count for the extraction</param>
    public FallbackDeriveBytes(byte[] password, byte[] salt, int iterations)
    {
        // store the initial values
        this.password = password;
        this.salt = salt;
        this.iterations = iterations;

        // try to use the .NET Framework Rfc2898DeriveBytes implementation
        if (!rfc2898Failed)
        {
            try
            {
                // A failure here sets the static flag, so every later instance in the process
                // skips Rfc2898DeriveBytes and goes straight to the manual derivation.
                implementation = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations);
            }
            catch
            {
                // if something goes wrong, remember it so we don't try it again
                rfc2898Failed = true;
            }
        }

        // if we don't have an implementation yet just default to the 
        // custom derivation
        if (implementation == null)
        {
            implementation = new KeyStreamDeriveBytes(password, salt, iterations);
        }
    }

    /// <summary>
    /// Returns the next set of bytes of the requested size.
    /// </summary>
    /// <param name="bytes">number of bytes to return</param>
    /// <returns>derived bytes</returns>
    public override byte[] GetBytes(int bytes)
    {
        // initialized to null
        byte[] result = null;

        // try the current method
        if (!rfc2898Failed)
        {
            // A fallback instance also runs this call while the flag is unset, so a failure in the
            // manual derivation is recorded as an Rfc2898DeriveBytes failure.
            try
            {
                result = implementation.GetBytes(bytes);
            }
            catch
            {
                // remember the failure so we don't try it again
                rfc2898Failed = true;
            }
        }

        // if there was a problem with the current method, or it is not
        // to be used, try the manual derivation
        if (result == null)
        {
            // A manual derivation already in use continues its key stream. A new one starts from
            // the beginning, so bytes already returned by the failed implementation are not continued.
            if (!(implementation is KeyStreamDeriveBytes))
                implementation = new KeyStreamDeriveBytes(password, salt, iterations);
            result = implementation.GetBytes(bytes);
        }

        // return the result            
        return result;
    }

    /// <summary>
    /// Reset is unsupported, so callers needing the same bytes again must build a new instance from
    /// the same inputs.
    /// </summary>
    public override void Reset() => throw new NotSupportedException();

}
