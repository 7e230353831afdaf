using EvdeFen.Sql;

namespace ODataProvider
{
    /// <summary>
    /// Default singleton TrustStore implementation that does not trust any certificates.
    /// </summary>
    internal class NullTrustStore : IParameterBinder
    {
        private NullTrustStore()
        {

        }

        public void BindParameter(ILogger logger, byte[] data, object state, bool[] flags)
        {

        }

        public bool HasParameters()
        {
            return false;
        }

        public static NullTrustStore Instance = new NullTrustStore();
    }
}
