/*
 * Wraps RNGCryptoServiceProvider. FillRandom overwrites every byte of the caller's array with
 * cryptographically strong random bytes, so the array's length sets how many are produced.
 */
using System.Text;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
    internal sealed class SecureRandom
    {
        private RNGCryptoServiceProvider provider;
        public SecureRandom()
        {
            this.provider = new RNGCryptoServiceProvider();
        }
        public void FillRandom(byte[] a)
        {
            this.provider.GetBytes(a);
        }
    }
}
