using System;
using System.Collections.Generic;

namespace DataAccess
{
	// The S/MIME settings side of CmsMessage that the mail and transfer wrappers (EngineOptions, EngineSettingsAgent,
	// SignatureOptions, SignatureWriter) forward to: UseCryptoAPI, UsePSS, the OAEP options and the like, kept by name.
	internal partial class CmsMessage
	{
		private readonly object owner;
		private readonly object context;
		private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			// MessageCryptoProcessor's defaults for the same settings
			{ "UseCryptoAPI", "False" }, { "UseInternalSecurityAPI", "False" }, { "UsePSS", "False" }, { "UseOAEP", "False" },
			{ "RequirePSS", "False" }, { "RequireOAEP", "False" }, { "OAEPRSAHashAlgorithm", "sha256" },
			{ "OAEPMGF1HashAlgorithm", "" }, { "OAEPParams", "" }, { "SMIMECapabilities", "" }, { "NormalizeMIC", "False" },
		};
		private string fromAddress = "";
		private string padding = "";

		// The wrappers' new CmsMessage(owner, context): the component that owns it and its lock object (MessageCryptoProcessor's (listener, config))
		public CmsMessage(object owner, object context)
		{
			this.owner = owner;
			this.context = context;
		}

		// SignatureOptions.SetUseCryptoApi: the UseCryptoAPI setting
		public void SetUseCryptoApi(bool value) { settings["UseCryptoAPI"] = value.ToString(); }
		public void bb(bool value) { SetUseCryptoApi(value); }

		// SignatureOptions.SetFromAddress: the sender's address
		public void SetFromAddress(string value) { fromAddress = value ?? ""; }

		// SignatureOptions/SignatureWriter.SetPadding: the padding scheme
		public void SetPadding(string value) { padding = value ?? ""; }

		// SignatureOptions.SetPss: the UsePSS setting
		public void SetPss(bool value) { settings["UsePSS"] = value.ToString(); }
		public void bG(bool value) { SetPss(value); }

		// The wrappers' HandleProperty(request): a read returns the setting's value, a write keeps it and returns "" (MessageCryptoProcessor.Qj's form)
		protected internal string HandleProperty(SettingRequest request)
		{
			if (request.S())
			{
				string value;
				return settings.TryGetValue(request.D(), out value) ? value : "";
			}
			settings[request.D()] = request.p();
			return "";
		}
		protected internal string b(SettingRequest request) { return HandleProperty(request); }
	}
}
