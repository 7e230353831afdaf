/*
 * Extends Pop3Client with its own CmsMessage, built from the constructor arguments. It uses the
 * same crypto-option routing as EngineOptions, and adds a LocalFile setting backed by the base
 * class's target path.
 */
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
    internal sealed class EngineSettingsAgent : Pop3Client
    {
        internal CmsMessage engine;
        public EngineSettingsAgent(object j, object z) : base(j, z)
        {
            this.engine = new CmsMessage(j, z);
        }
        public void SetHostKey(string j)
        {
            this.engine.bP(j);
        }
        /// <summary>
        /// The crypto names are routed exactly as in EngineOptions.HandleProperty. For LocalFile,
        /// when j.S() is true the current GetTargetPath() is returned; otherwise the value from
        /// j.T() goes to SetTargetPath and an empty string is returned.
        /// </summary>
        protected internal override string GetSetting(SettingRequest j)
        {
            if (!j.S())
            {
                if (j.a("UseCryptoAPI") || j.a("UseInternalSecurityAPI"))
                {
                    this.engine.b(j);
                    return base.GetSetting(j);
                }
            }
            if (j.a("UseCryptoAPI") || j.a("UseInternalSecurityAPI") || j.a("UsePSS") || j.a("UseOAEP") || j.a("RequirePSS") || j.a("RequireOAEP") || j.a("OAEPRSAHashAlgorithm") || j.a("OAEPMGF1HashAlgorithm") || j.a("OAEPParams"))
            {
                return this.engine.b(j);
            }
            if (!j.a("LocalFile"))
            {
                return base.GetSetting(j);
            }
            if (j.S())
            {
                return this.GetTargetPath();
            }
            base.SetTargetPath(j.T());
            return "";
        }
    }
}
