/*
 * Routes a configuration string, an SSL setting or a server-certificate store to a component by
 * testing its runtime type against a fixed list and calling that type's own method.
 * ConfigureServerCerts combines the three routes: it first tries the value as an SSL setting, then
 * as an encoded store, and finally sends it as an SSLServerCACerts configuration line. Each of
 * these steps is logged and swallowed when it fails, so a failed step does not stop the later
 * ones. Every router throws for a type it does not list, which is how ConfigureServerCerts finds
 * that a component can't take a setting.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
    internal partial class SslComponentAccessor {
        /// <summary>
        /// Returns whatever string the matched component's method returns for the config text.
        /// </summary>
        public static string GetConfigValue(Object component, string config) {
            // Types are tested top to bottom and the first match wins, so a component that is an
            // instance of two listed types takes the earlier branch.
            if (component is HttpDownloader) {
                return ((HttpDownloader)component).pa(config);
            } else if (component is ConnectionStringApplier) {
                return ((ConnectionStringApplier)component).b(config);
            } else if (component is gqU) {
                return ((gqU)component).l(config);
            } else if (component is gWH) {
                return ((gWH)component).Pu(config);
            } else if (component is gIS) {
                return ((gIS)component).E(config);
            } else if (component is gIV) {
                return ((gIV)component).V(config);
            } else if (component is gWc) {
                return ((gWc)component).o(config);
            } else if (component is gPF) {
                return ((gPF)component).o(config);
            } else if (component is CipherTransform) {
                return ((CipherTransform)component).V(config);
            } else if (component is gVb) {
                return ((gVb)component).E(config);
            } else if (component is gVF) {
                return ((gVF)component).i(config);
            } else if (component is gVM) {
                return ((gVM)component).g(config);
            } else if (component is gVc) {
                return ((gVc)component).q(config);
            } else if (component is gVE) {
                return ((gVE)component).i(config);
            } else if (component is gVU) {
                return ((gVU)component).i(config);
            } else if (component is gIn) {
                return ((gIn)component).o(config);
            } else if (component is gIl) {
                return ((gIl)component).n(config);
            } else if (component is gIW) {
                return ((gIW)component).f(config);
            } else if (component is gIP) {
                return ((gIP)component).Y(config);
            } else if (component is EcKeyBuilder) {
                // EcKeyBuilder, the builder CertificateValidator uses to read certificates, is
                // routed here like any other component.
                return ((EcKeyBuilder)component).q(config);
            } else if (component is gIb) {
                return ((gIb)component).i(config);
            } else if (component is gIF) {
                return ((gIF)component).l(config);
            } else if (component is gIM) {
                return ((gIM)component).f(config);
            } else if (component is gIc) {
                return ((gIc)component).Y(config);
            } else if (component is gIE) {
                return ((gIE)component).J(config);
            } else if (component is gIU) {
                return ((gIU)component).f(config);
            } else if (component is EcdsaSigner) {
                return ((EcdsaSigner)component).w(config);
            } else if (component is gWl) {
                return ((gWl)component).Y(config);
            } else if (component is gWS) {
                return ((gWS)component).R(config);
            } else if (component is gWV) {
                return ((gWV)component).J(config);
            } else if (component is gWW) {
                return ((gWW)component).x(config);
            } else if (component is ByteBuffer2) {
                return ((ByteBuffer2)component).J(config);
            } else if (component is gWb) {
                return ((gWb)component).Y(config);
            } else if (component is gWF) {
                return ((gWF)component).f(config);
            } else if (component is gWM) {
                return ((gWM)component).i(config);
            } else if (component is gWE) {
                return ((gWE)component).a(config);
            } else if (component is gWU) {
                return ((gWU)component).b(config);
            } else if (component is MessageDigest) {
                return ((MessageDigest)component).PL(config);
            } else if (component is gql) {
                return ((gql)component).D(config);
            } else if (component is gqS) {
                return ((gqS)component).b(config);
            } else if (component is gqV) {
                return ((gqV)component).Pe(config);
            } else if (component is gqP) {
                return ((gqP)component).R(config);
            } else if (component is ArchiveExtractor) {
                return ((ArchiveExtractor)component).i(config);
            } else if (component is JsonDocument) {
                return ((JsonDocument)component).V(config);
            } else if (component is gqM) {
                return ((gqM)component).a(config);
            } else if (component is gqc) {
                return ((gqc)component).V(config);
            } else if (component is gqE) {
                return ((gqE)component).k(config);
            } else if (component is gPn) {
                return ((gPn)component).p(config);
            } else if (component is gPl) {
                return ((gPl)component).i(config);
            } else if (component is gPS) {
                return ((gPS)component).Y(config);
            } else if (component is gPV) {
                return ((gPV)component).i(config);
            } else if (component is gPW) {
                return ((gPW)component).D(config);
            } else if (component is gPP) {
                return ((gPP)component).Y(config);
            } else if (component is gPH) {
                return ((gPH)component).f(config);
            } else if (component is gPb) {
                return ((gPb)component).o(config);
            } else if (component is gPM) {
                return ((gPM)component).Y(config);
            } else if (component is gPc) {
                return ((gPc)component).a(config);
            } else if (component is gPE) {
                return ((gPE)component).o(config);
            } else if (component is gPU) {
                return ((gPU)component).b(config);
            } else if (component is gXn) {
                return ((gXn)component).w(config);
            } else if (component is RsaJwsSigner) {
                return ((RsaJwsSigner)component).S(config);
            } else if (component is gXS) {
                return ((gXS)component).i(config);
            } else if (component is gXV) {
                return ((gXV)component).Df(config);
            } else if (component is gXW) {
                return ((gXW)component).k(config);
            } else if (component is gXP) {
                return ((gXP)component).o(config);
            } else if (component is gXH) {
                return ((gXH)component).x(config);
            } else if (component is gXb) {
                return ((gXb)component).q(config);
            } else if (component is gXF) {
                return ((gXF)component).S(config);
            } else if (component is gXM) {
                return ((gXM)component).b(config);
            } else if (component is gXc) {
                return ((gXc)component).f(config);
            } else if (component is gXE) {
                return ((gXE)component).p(config);
            } else if (component is SignatureVerifier) {
                return ((SignatureVerifier)component).f(config);
            } else if (component is gHn) {
                return ((gHn)component).i(config);
            } else if (component is gHl) {
                return ((gHl)component).Y(config);
            } else if (component is gHS) {
                return ((gHS)component).i(config);
            } else if (component is gHV) {
                return ((gHV)component).S(config);
            } else if (component is gHW) {
                return ((gHW)component).V(config);
            } else if (component is gHP) {
                return ((gHP)component).Y(config);
            } else if (component is gHH) {
                return ((gHH)component).x(config);
            } else if (component is gHb) {
                return ((gHb)component).R(config);
            } else if (component is gHF) {
                return ((gHF)component).V(config);
            } else if (component is gHM) {
                return ((gHM)component).i(config);
            } else if (component is gHc) {
                return ((gHc)component).a(config);
            } else if (component is gHE) {
                return ((gHE)component).a(config);
            } else if (component is gHU) {
                return ((gHU)component).Y(config);
            } else if (component is gtn) {
                return ((gtn)component).V(config);
            } else if (component is gtl) {
                return ((gtl)component).C(config);
            } else if (component is gtS) {
                return ((gtS)component).h(config);
            } else if (component is gtV) {
                return ((gtV)component).x(config);
            } else if (component is gtW) {
                return ((gtW)component).Y(config);
            } else if (component is gtP) {
                return ((gtP)component).J(config);
            } else if (component is gtH) {
                return ((gtH)component).V(config);
            } else if (component is gtb) {
                return ((gtb)component).T(config);
            } else if (component is gtF) {
                return ((gtF)component).b(config);
            } else if (component is gtM) {
                return ((gtM)component).a(config);
            } else if (component is XmlPathParser) {
                return ((XmlPathParser)component).D(config);
            } else if (component is ConnectionWrapper) {
                // From here down, the wrappers are reached through named methods; most of them use
                // QueryValue, and LineFormatterWrapper uses FormatValue.
                return ((ConnectionWrapper)component).LC(config);
            } else if (component is ReceiverWrapper) {
                return ((ReceiverWrapper)component).QueryValue(config);
            } else if (component is LineFormatterWrapper) {
                return ((LineFormatterWrapper)component).FormatValue(config);
            } else if (component is XmppAgentWrapper) {
                return ((XmppAgentWrapper)component).QueryValue(config);
            } else if (component is ChannelWrapper) {
                return ((ChannelWrapper)component).QueryValue(config);
            } else if (component is TransferWrapper) {
                return ((TransferWrapper)component).QueryValue(config);
            } else if (component is StreamWrapper2) {
                // A null component also ends here, because "is" is false for null.
                return ((StreamWrapper2)component).QueryValue(config);
            } else throw new Exception("Object " + component + " is not a configurable component");
        }

        /// <summary>
        /// Lists fewer types than GetConfigValue, so components such as CipherTransform,
        /// EcKeyBuilder, MessageDigest, JsonDocument and ConnectionWrapper reach the throw.
        /// </summary>
        public static void ApplySslSetting(Object component, string certificate) {
            // As in GetConfigValue, the first matching type wins; XmppAgentWrapper is handed the
            // value through SendText.
            if (component is HttpDownloader) {
                ((HttpDownloader)component).pg(certificate);
            } else if (component is ConnectionStringApplier) {
                ((ConnectionStringApplier)component).V(certificate);
            } else if (component is gqU) {
                ((gqU)component).x(certificate);
            } else if (component is gWH) {
                ((gWH)component).Pe(certificate);
            } else if (component is gIS) {
                ((gIS)component).Y(certificate);
            } else if (component is gIV) {
                ((gIV)component).b(certificate);
            } else if (component is gWc) {
                ((gWc)component).U(certificate);
            } else if (component is gPF) {
                ((gPF)component).U(certificate);
            } else if (component is gVb) {
                ((gVb)component).T(certificate);
            } else if (component is gVF) {
                ((gVF)component).Y(certificate);
            } else if (component is gVM) {
                ((gVM)component).J(certificate);
            } else if (component is gVc) {
                ((gVc)component).o(certificate);
            } else if (component is gVE) {
                ((gVE)component).Y(certificate);
            } else if (component is gVU) {
                ((gVU)component).Y(certificate);
            } else if (component is gIl) {
                ((gIl)component).l(certificate);
            } else if (component is gIW) {
                ((gIW)component).S(certificate);
            } else if (component is gIb) {
                ((gIb)component).Y(certificate);
            } else if (component is gIE) {
                ((gIE)component).V(certificate);
            } else if (component is gWM) {
                ((gWM)component).Y(certificate);
            } else if (component is gWE) {
                ((gWE)component).T(certificate);
            } else if (component is gPl) {
                ((gPl)component).Y(certificate);
            } else if (component is gPV) {
                ((gPV)component).Y(certificate);
            } else if (component is gPH) {
                ((gPH)component).n(certificate);
            } else if (component is gXn) {
                ((gXn)component).J(certificate);
            } else if (component is gXS) {
                ((gXS)component).Y(certificate);
            } else if (component is gXV) {
                ((gXV)component).DW(certificate);
            } else if (component is gXW) {
                ((gXW)component).C(certificate);
            } else if (component is gXc) {
                ((gXc)component).E(certificate);
            } else if (component is gXE) {
                ((gXE)component).Y(certificate);
            } else if (component is gHn) {
                ((gHn)component).Y(certificate);
            } else if (component is gHS) {
                ((gHS)component).Y(certificate);
            } else if (component is gHW) {
                ((gHW)component).f(certificate);
            } else if (component is gHM) {
                ((gHM)component).Y(certificate);
            } else if (component is gHc) {
                ((gHc)component).Y(certificate);
            } else if (component is gtH) {
                ((gtH)component).f(certificate);
            } else if (component is XmppAgentWrapper) {
                ((XmppAgentWrapper)component).SendText(certificate);
            } else throw new Exception("Object " + component + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Passes the four store arguments through unchanged to the matched component.
        /// </summary>
        public static void ApplySslServerCert(Object component, int storeType, string store, string password, string subject) {
            // Accepts the same types in the same order as ApplySslSetting, with XmppAgentWrapper
            // routed to SendMessage.
            if (component is HttpDownloader) {
                ((HttpDownloader)component).C(storeType, store, password, subject);
            } else if (component is ConnectionStringApplier) {
                ((ConnectionStringApplier)component).Bc(storeType, store, password, subject);
            } else if (component is gqU) {
                ((gqU)component).V(storeType, store, password, subject);
            } else if (component is gWH) {
                ((gWH)component).o(storeType, store, password, subject);
            } else if (component is gIS) {
                ((gIS)component).w(storeType, store, password, subject);
            } else if (component is gIV) {
                ((gIV)component).l(storeType, store, password, subject);
            } else if (component is gWc) {
                ((gWc)component).T(storeType, store, password, subject);
            } else if (component is gPF) {
                ((gPF)component).a(storeType, store, password, subject);
            } else if (component is gVb) {
                ((gVb)component).T(storeType, store, password, subject);
            } else if (component is gVF) {
                ((gVF)component).f(storeType, store, password, subject);
            } else if (component is gVM) {
                ((gVM)component).C(storeType, store, password, subject);
            } else if (component is gVc) {
                ((gVc)component).V(storeType, store, password, subject);
            } else if (component is gVE) {
                ((gVE)component).Y(storeType, store, password, subject);
            } else if (component is gVU) {
                ((gVU)component).b(storeType, store, password, subject);
            } else if (component is gIl) {
                ((gIl)component).V(storeType, store, password, subject);
            } else if (component is gIW) {
                ((gIW)component).f(storeType, store, password, subject);
            } else if (component is gIb) {
                ((gIb)component).f(storeType, store, password, subject);
            } else if (component is gIE) {
                ((gIE)component).R(storeType, store, password, subject);
            } else if (component is gWM) {
                ((gWM)component).J(storeType, store, password, subject);
            } else if (component is gWE) {
                ((gWE)component).w(storeType, store, password, subject);
            } else if (component is gPl) {
                ((gPl)component).Y(storeType, store, password, subject);
            } else if (component is gPV) {
                ((gPV)component).x(storeType, store, password, subject);
            } else if (component is gPH) {
                ((gPH)component).C(storeType, store, password, subject);
            } else if (component is gXn) {
                ((gXn)component).p(storeType, store, password, subject);
            } else if (component is gXS) {
                ((gXS)component).x(storeType, store, password, subject);
            } else if (component is gXV) {
                ((gXV)component).Y(storeType, store, password, subject);
            } else if (component is gXW) {
                ((gXW)component).w(storeType, store, password, subject);
            } else if (component is gXc) {
                ((gXc)component).a(storeType, store, password, subject);
            } else if (component is gXE) {
                ((gXE)component).Y(storeType, store, password, subject);
            } else if (component is gHn) {
                ((gHn)component).f(storeType, store, password, subject);
            } else if (component is gHS) {
                ((gHS)component).f(storeType, store, password, subject);
            } else if (component is gHW) {
                ((gHW)component).k(storeType, store, password, subject);
            } else if (component is gHM) {
                ((gHM)component).T(storeType, store, password, subject);
            } else if (component is gHc) {
                ((gHc)component).i(storeType, store, password, subject);
            } else if (component is gtH) {
                ((gtH)component).C(storeType, store, password, subject);
            } else if (component is XmppAgentWrapper) {
                ((XmppAgentWrapper)component).SendMessage(storeType, store, password, subject);
            } else throw new Exception("Object " + component + " is not an SSL-enabled component");
        }

        /// <summary>
        /// Configures a component's server certificate from one string, trying each way in turn and
        /// logging failures at level 4 when a logger is given.
        /// </summary>
        public static void ConfigureServerCerts(Object component, string serverCert, ILogger logger) {
            // A null or empty value leaves the component unchanged.
            if (StringUtil.IsNullOrEmpty(serverCert)) {
                return;
            }
            // With "*" both certificate steps are skipped and only the CA line below is sent.
            bool acceptAll = StringUtil.Iq("*", serverCert);
            bool applied = false;
            if (!acceptAll) {
                // ApplySslSetting is tried only when StringUtil.C accepts the value.
                if (StringUtil.C(serverCert)) {
                    try {
                        ApplySslSetting(component, serverCert);
                        // Set only after ApplySslSetting returns, so a throw leads on to the store
                        // attempt.
                        applied = true;
                    } catch (Exception fileError) {
                        if (logger != null) {
                            logger.Log(4, LogEntry2.SslCertificate, "SSLServerCert File: {0}", new object[] { StringUtil.sw(fileError) });
                        }
                    }

                }
                // Runs when StringUtil.C rejected the value or ApplySslSetting threw.
                if (!applied) {
                    try {
                        // The value is converted with StringUtil.Ka and passed as store type 9,
                        // with an empty password and the subject "*".
                        ApplySslServerCert(component, 9, StringUtil.Ka(serverCert, false), "", "*");
                    } catch (Exception encodedError) {
                        if (logger != null) {
                            logger.Log(4, LogEntry2.SslCertificate, "SSLServerCert Encoded: {0}", new object[] { StringUtil.sw(encodedError) });
                        }
                    }

                }
            }
            // Runs in every case that got past the empty check, including "*", which is sent
            // converted by StringUtil.Ka.
            try {
                // Used as a setter: the string returned by GetConfigValue is discarded.
                GetConfigValue(component, "SSLServerCACerts=" + StringUtil.Ka(serverCert, false));
            } catch (Exception caError) {
                if (logger != null) {
                    logger.Log(4, LogEntry2.SslCertificate, "SSLServerCACert: {0}", new object[] { StringUtil.sw(caError) });
                }
            }
        }
    }
}
