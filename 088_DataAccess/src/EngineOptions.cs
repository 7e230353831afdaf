/*
 * Extends MailSession with a CmsMessage built from the same two constructor arguments and routes
 * settings between the two objects. Each public setter passes its argument straight to one engine
 * member. HandleProperty sends the crypto-API switches and the PSS and OAEP option names to the
 * engine and every other name to the base.
 */
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
    internal sealed class EngineOptions : MailSession
    {
        internal CmsMessage engine;
        public EngineOptions(object j, object aa) : base(j, aa)
        {
            this.engine = new CmsMessage(j, aa);
        }
        public void ReadAndSplitLine(bool j)
        {
            this.engine.bb(j);
        }
        public void SetPassword(string j)
        {
            this.engine.i(j);
        }
        public void SetSourcePath(string j)
        {
            this.engine.bP(j);
        }
        public void SetKeepAlive(bool j)
        {
            this.engine.bG(j);
        }
        /// <summary>
        /// When j.S() is false, UseCryptoAPI and UseInternalSecurityAPI reach both the engine and
        /// the base, and the base's answer is returned. Otherwise those two and the seven PSS/OAEP
        /// names are answered by the engine alone. Any other name goes only to the base.
        /// </summary>
        protected internal override string HandleProperty(SettingRequest j)
        {
            if (!j.S())
            {
                if (j.a("UseCryptoAPI") || j.a("UseInternalSecurityAPI"))
                {
                    this.engine.b(j);
                    return base.HandleProperty(j);
                }
            }
            if (j.a("UseCryptoAPI") || j.a("UseInternalSecurityAPI") || j.a("UsePSS") || j.a("UseOAEP") || j.a("RequirePSS") || j.a("RequireOAEP") || j.a("OAEPRSAHashAlgorithm") || j.a("OAEPMGF1HashAlgorithm") || j.a("OAEPParams"))
            {
                return this.engine.b(j);
            }
            return base.HandleProperty(j);
        }
    }
}
