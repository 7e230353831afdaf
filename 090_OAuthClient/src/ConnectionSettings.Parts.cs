using System.Collections.Generic;

namespace OAuthClient
{
	/// <summary>
	/// The fields of the hub's and the sync platform's stores (src/ConnectionSettings5.cs, src/ConnectionSettings6.cs), typed
	/// as their defaults are, which each store's constructor sets (the connection starts with them, as the comment of
	/// InitializeDefaults says), and their names for SettingsBase's slots, one line each.
	/// </summary>
	internal sealed partial class ConnectionSettings5
	{
		private string accessKey, apiKey, authorizationHeaderPrefix, authScheme, awsAccessKey, awsExternalId,
			awsPrincipalArn, awsRegion, awsRoleArn, awsSecretKey, awsSessionToken, awsWebIdentityToken, azureAccessKey,
			azureEnvironment, azureSharedAccessSignature, azureStorageAccount, azureTenant, browsableSchemas, charset,
			clientCulture, culture, customHeaders, customUrlParams, dataModel, dataSource, directoryRetrievalDepth,
			excludeFiles, flattenArrays, fmt, folderId, format, includeFiles, initiateOAuth, jsonFormat, metadataDiscoveryUri,
			mfaSerialNumber, mfaToken, oauthAccessTokenUrl, oauthAuthorizationUrl, oauthGrantType, oauthJwtAudience,
			oauthJwtCert, oauthJwtCertPassword, oauthJwtCertSubject, oauthJwtCertType, oauthJwtEncryption,
			oauthJwtEncryptionKey, oauthJwtHeaders, oauthJwtIssuer, oauthJwtSubject, oauthPasswordGrantMode, oracleNamespace,
			password, projectId, pseudoColumns, qualifyColumns, region, rowScanDepth, scope, secretKey, serverSideEncryption,
			sharePointEdition, simpleUploadLimit, sseContext, sseKey, sshAuthMode, sshClientCert, sshClientCertPassword,
			sshClientCertSubject, sshClientCertType, sshPassword, sshUser, sslMode, sslServerCert, ssoExchangeUrl, ssoLoginUrl,
			ssoProperties, storageBaseUrl, temporaryTokenDuration, typeDetectionScheme, uri, uriSeparator, user, verbosity,
			xmlFormat, xPath;
		private bool backwardsCompatibilityMode, flattenObjects, includeColumnHeaders, includeDropboxTeamResources,
			includeItemsFromAllDrives, sseEnableS3BucketKeys, useLakeFormation, useVirtualHosting;
		private int maxRows, oauthJwtValidityTime, pagesize, timeout;

		public ConnectionSettings5() { this.InitializeDefaults(); }

		internal override void nwQ() { this.InitializeDefaults(); }
		internal override List<string> nwn() { return this.ListSettingNames(); }
		internal override bool nwC(string key) { return this.ClearSetting(key); }
		internal override bool nwp(string key) { return this.IsSettingName(key); }
		internal override string nwI(string key) { return this.GetSettingDisplayName(key); }
		internal override bool hh(string key, out object value) { return this.TryGetSetting(key, out value); }
		internal override bool hX(string key, object value) { return this.TrySetSetting(key, value); }
		internal override void nwe(HeaderCollection target) { this.PopulateSettings(target); }
	}

	internal sealed partial class ConnectionSettings6
	{
		private string accessKey, apiKey, authKey, authHeaderPrefix, authScheme, authToken, awsAccessKey, awsCredentialsFile,
			awsCredentialsProfile, awsExternalId, awsPrincipalArn, awsRegion, awsRoleArn, awsSecretKey, awsSessionToken,
			awsWebIdentityToken, azureAccessKey, azureEnvironment, azureSharedAccessSignature, azureStorageAccount, azureTenant,
			browsableSchemas, charset, clientCulture, culture, customHeaders, customUrlParams, dataModel, dataSource,
			directoryRetrievalDepth, excludeFiles, firewallPassword, firewallServer, firewallType, firewallUser, flattenArrays,
			fmtMode, folderId, format, generateSchemaFiles, includeFiles, jsonFormat, kerberosKdc, kerberosKeytabFile,
			kerberosRealm, kerberosServiceKdc, kerberosServiceRealm, kerberosSpn, kerberosTicketCache, location, logModules,
			metadataDiscoveryUri, mfaSerialNumber, mfaToken, oauthAccessTokenUrl, oauthAuthorizationUrl, oauthClientId,
			oauthClientSecret, oauthGrantType, oauthJwtAudience, oauthJwtCert, oauthJwtCertPassword, oauthJwtCertSubject,
			oauthJwtCertType, oauthJwtEncryption, oauthJwtEncryptionKey, oauthJwtHeaders, oauthJwtIssuer, oauthJwtSubject,
			oauthParams, oauthPasswordGrantMode, oauthRefreshTokenUrl, oauthRequestTokenUrl, oauthVersion, oracleNamespace,
			other, password, projectId, proxyAuthScheme, proxyExceptions, proxyPassword, proxyServer, proxySslType, proxyUser,
			pseudoColumns, qualifyColumns, region, rowScanDepth, scope, secretKey, serverSideEncryption, sharePointEdition,
			simpleUploadLimit, sseContext, sseKey, sshAuthMode, sshClientCert, sshClientCertPassword, sshClientCertSubject,
			sshClientCertType, sshPassword, sshUser, sslClientCert, sslClientCertPassword, sslClientCertSubject,
			sslClientCertType, sslMode, sslServerCert, ssoExchangeUrl, ssoLoginUrl, ssoProperties, storageBaseUrl, tables,
			temporaryTokenDuration, typeDetectionScheme, uri, uriSeparator, user, userDefinedViews, views, xmlFormat, xPath;
		private bool backwardsCompatibilityMode, flattenObjects, includeColumnHeaders, includeDropboxTeamResources,
			includeItemsFromAllDrives, oauthIncludeCallbackUrl, proxyAutoDetect, sseEnableS3BucketKeys, useLakeFormation,
			useVirtualHosting;
		private int firewallPort, maxRows, oauthJwtValidityTime, pageSize, proxyPort, timeout;

		public ConnectionSettings6() { this.ResetDefaults(); }

		internal override void nwQ() { this.ResetDefaults(); }
		internal override List<string> nwn() { return this.GetSettingNames(); }
		internal override bool nwC(string key) { return this.ClearSetting(key); }
		internal override bool nwp(string key) { return this.IsKnownSetting(key); }
		internal override string nwI(string key) { return this.GetCanonicalName(key); }
		internal override bool hh(string key, out object value) { return this.TryGetSetting(key, out value); }
		internal override bool hX(string key, object value) { return this.TrySetSetting(key, value); }
		internal override void nwe(HeaderCollection target) { this.AddMissingDefaults(target); }
	}
}
