/*
 * Keeps one set of connection settings in fields and lets callers reach each setting by name.
 * ResetDefaults and ClearSetting write built-in default values, TryGetSetting and TrySetSetting
 * read and convert values, and IsKnownSetting, GetCanonicalName and GetSettingNames work with
 * names only. Each lookup runs its own hand-written chain of TextComparer.Compare tests, and the
 * first test returning 0 decides the outcome, so all eight methods list the settings separately
 * and a new setting must be added to each. Names come in three shapes: a spaced display form such
 * as "AWS Role ARN", a compact form such as "AWSRoleARN", and the lowercase compact form
 * "awsrolearn" that the get and set methods compare against. AddMissingDefaults copies the current
 * field values, as text, into a HeaderCollection under compact keys it does not already hold.
 */
using System;
using System.Collections.Generic;

namespace OAuthClient {
  internal sealed partial class ConnectionSettings6 : SettingsBase {
    /// <summary>
    /// Assigns every setting field its built-in default by plain assignment, with no name lookup,
    /// so it is the way to restore the whole set in one call. ClearSetting repeats these same
    /// literals branch by branch, so a default changed here without the matching ClearSetting
    /// branch leaves a full reset and a single clear disagreeing. Most text settings default to an
    /// empty string. The non-empty ones, such as "default", "NORTHERNVIRGINIA", "UTF-8" and
    /// "CsvDelimited", need care when copied. Nothing is written to any HeaderCollection here, so
    /// AddMissingDefaults has to run afterwards for these values to reach one.
    /// </summary>
    public void ResetDefaults() {
      // The cleared state for a text setting is an empty string, not null, so AddMissingDefaults
      // can later call ToString on the field without a null check.
      accessKey = "";
      apiKey = "";
      authKey = "";
      authHeaderPrefix = "";
      this.authScheme = "";
      authToken = "";
      awsAccessKey = "";
      awsCredentialsFile = "";
      // This is one of the few text settings with a non-empty default. The field name leaves out
      // the word File, although every name used for the setting keeps it: "AWS Credentials File
      // Profile", "AWSCredentialsFileProfile" and "awscredentialsfileprofile".
      this.awsCredentialsProfile = "default";
      awsExternalId = "";
      awsPrincipalArn = "";
      // The AWS region default is the literal "NORTHERNVIRGINIA": upper case, one word, no
      // separators. ClearSetting writes the same literal. The separate region field further down
      // defaults to an empty string.
      awsRegion = "NORTHERNVIRGINIA";
      awsRoleArn = "";
      this.awsSecretKey = "";
      this.awsSessionToken = "";
      awsWebIdentityToken = "";
      azureAccessKey = "";
      // Azure Environment defaults to "GLOBAL" here and in ClearSetting. Like every text setting,
      // it is not checked against a list of allowed values when TrySetSetting replaces it.
      this.azureEnvironment = "GLOBAL";
      azureSharedAccessSignature = "";
      azureStorageAccount = "";
      azureTenant = "";
      // Flags are real bool fields. TrySetSetting fills them through Convert.ToBoolean, and
      // AddMissingDefaults writes them out with bool.ToString as "False" or "True".
      backwardsCompatibilityMode = false;
      browsableSchemas = "";
      // Charset defaults to "UTF-8" with the hyphen. TrySetSetting stores whatever text it
      // receives for this setting without checking that it names an encoding.
      charset = "UTF-8";
      clientCulture = "";
      culture = "";
      customHeaders = "";
      customUrlParams = "";
      // Data Model starts as "Document". Like Format, JSON Format and XML Format, it is text, so a
      // value given in other letter case or spelling is stored exactly as passed.
      dataModel = "Document";
      dataSource = "";
      // Directory Retrieval Depth looks numeric but is held as the string "-1". No code here
      // parses it, so TrySetSetting accepts any text, such as "abc", without error. Compare
      // maxRows below, which holds the same-looking -1 as an int.
      directoryRetrievalDepth = "-1";
      excludeFiles = "";
      firewallPassword = "";
      // Firewall Port is an int defaulting to 0. TrySetSetting converts with Convert.ToInt32, so
      // "8080" becomes 8080 while "port" throws a FormatException.
      firewallPort = 0;
      firewallServer = "";
      // Firewall Type defaults to "NONE" in capitals. The firewall server, user and password
      // around it start empty.
      firewallType = "NONE";
      firewallUser = "";
      flattenArrays = "";
      // This flag defaults to true, as do includeColumnHeaders, oauthIncludeCallbackUrl,
      // proxyAutoDetect and useVirtualHosting. Resetting or clearing any of these sets it to true,
      // not false.
      flattenObjects = true;
      // The field is fmtMode, but every name that reaches it is "FMT" or "fmt", never the field
      // name. Its default is "CsvDelimited".
      fmtMode = "CsvDelimited";
      folderId = "";
      // format and jsonFormat both default to "JSON" but are separate fields reached by separate
      // names, "Format" and "JSON Format". Setting one leaves the other unchanged.
      format = "JSON";
      // Generate Schema Files defaults to "Never", capitalised only at the start, unlike
      // all-capitals defaults such as "NONE" and "OFF". The stored text is what TryGetSetting
      // later returns, so its exact case is kept.
      generateSchemaFiles = "Never";
      includeColumnHeaders = true;
      includeDropboxTeamResources = false;
      includeFiles = "";
      // The all-drives flag starts false, like the Dropbox team flag above it. AddMissingDefaults
      // turns both into the text "False" after a reset.
      this.includeItemsFromAllDrives = false;
      jsonFormat = "JSON";
      kerberosKdc = "";
      kerberosKeytabFile = "";
      kerberosRealm = "";
      kerberosServiceKdc = "";
      kerberosServiceRealm = "";
      kerberosSpn = "";
      kerberosTicketCache = "";
      location = "";
      logModules = "";
      // Max Rows is an int with default -1. TrySetSetting uses Convert.ToInt32, which rounds a
      // double to the nearest integer with halves going to the even one: 2.5 is stored as 2, and
      // "10" as 10. AddMissingDefaults turns -1 back into text with int.ToString.
      maxRows = -1;
      metadataDiscoveryUri = "";
      mfaSerialNumber = "";
      mfaToken = "";
      oauthAccessTokenUrl = "";
      oauthAuthorizationUrl = "";
      oauthClientId = "";
      oauthClientSecret = "";
      // OAuth Grant Type defaults to "CODE", and OAuth Version, further down, to "2.0". Both are
      // plain text here, so "2.0" is never handled as a number by this code.
      oauthGrantType = "CODE";
      oauthIncludeCallbackUrl = true;
      oauthJwtAudience = "";
      oauthJwtCert = "";
      oauthJwtCertPassword = "";
      // The certificate subject settings here and for SSH and SSL below default to a single
      // asterisk rather than an empty string. Resetting or clearing one of them therefore does not
      // leave it empty.
      oauthJwtCertSubject = "*";
      // The JWT certificate type defaults to "PEMKEY_BLOB". The SSH client certificate type
      // further down defaults to "PEMKEY_FILE" and the SSL one to "USER". The three are
      // independent fields.
      oauthJwtCertType = "PEMKEY_BLOB";
      // The JWT encryption default is the text "RS256". Nothing in this code checks a later value
      // against a list, so any string passed to TrySetSetting replaces it.
      oauthJwtEncryption = "RS256";
      oauthJwtEncryptionKey = "";
      oauthJwtHeaders = "";
      oauthJwtIssuer = "";
      oauthJwtSubject = "";
      // OAuth JWT Validity Time is an int set to 3600, while Temporary Token Duration further down
      // holds "3600" as a string. The same digits therefore go through Convert.ToInt32 for one
      // setting and Convert.ToString for the other, and only the first can throw on bad input.
      oauthJwtValidityTime = 3600;
      oauthParams = "";
      // OAuth Password Grant Mode defaults to "Post", in mixed case, and ClearSetting restores the
      // same text.
      oauthPasswordGrantMode = "Post";
      oauthRefreshTokenUrl = "";
      oauthRequestTokenUrl = "";
      oauthVersion = "2.0";
      oracleNamespace = "";
      other = "";
      // pageSize is the field behind the name "Pagesize", spelled with a lower-case s in every
      // lookup. It is an int defaulting to 1000.
      pageSize = 1000;
      password = "";
      projectId = "";
      // The proxy settings mix types. Scheme, exceptions, server, SSL type and credentials are
      // text, proxyAutoDetect is a bool and proxyPort is an int, so TrySetSetting uses a different
      // Convert method for each kind.
      proxyAuthScheme = "BASIC";
      proxyAutoDetect = true;
      proxyExceptions = "";
      proxyPassword = "";
      // proxyPort defaults to 80, whereas firewallPort defaults to 0. Neither is range-checked
      // anywhere in this code, so a value such as 70000 or -5 passed to TrySetSetting is stored as
      // given.
      proxyPort = 80;
      proxyServer = "";
      proxySslType = "AUTO";
      proxyUser = "";
      pseudoColumns = "";
      // Qualify Columns defaults to "none", all lower case, unlike the upper-case "NONE" used for
      // the firewall type.
      qualifyColumns = "none";
      region = "";
      // Row Scan Depth is the string "100", not an int. Type Detection Scheme below defaults to
      // "RowScan". Both are stored as text by TrySetSetting.
      rowScanDepth = "100";
      this.scope = "";
      secretKey = "";
      // Server Side Encryption defaults to "OFF". The related SSE context and SSE key start empty,
      // and the S3 bucket keys flag starts false.
      serverSideEncryption = "OFF";
      // The default is "SharePointOnline", written as one word, while the display name splits the
      // same word into "Share Point Edition".
      this.sharePointEdition = "SharePointOnline";
      simpleUploadLimit = "";
      this.sseContext = "";
      sseEnableS3BucketKeys = false;
      sseKey = "";
      // SSH Auth Mode defaults to "Password". The SSH user, password and client certificate fields
      // near it are reset to empty strings.
      this.sshAuthMode = "Password";
      sshClientCert = "";
      this.sshClientCertPassword = "";
      sshClientCertSubject = "*";
      sshClientCertType = "PEMKEY_FILE";
      this.sshPassword = "";
      this.sshUser = "";
      sslClientCert = "";
      sslClientCertPassword = "";
      this.sslClientCertSubject = "*";
      sslClientCertType = "USER";
      // SSL Mode defaults to "AUTOMATIC", and the SSL client certificate type above to "USER".
      this.sslMode = "AUTOMATIC";
      sslServerCert = "";
      ssoExchangeUrl = "";
      this.ssoLoginUrl = "";
      this.ssoProperties = "";
      storageBaseUrl = "";
      this.tables = "";
      temporaryTokenDuration = "3600";
      // timeout is an int defaulting to 60. Like every int setting, it reaches a HeaderCollection
      // only as text, here "60".
      timeout = 60;
      typeDetectionScheme = "RowScan";
      uri = "";
      // The URI separator defaults to a comma. It is held as a string, so TrySetSetting can store
      // a longer text or an empty string in its place.
      uriSeparator = ",";
      useLakeFormation = false;
      user = "";
      userDefinedViews = "";
      useVirtualHosting = true;
      views = "";
      xmlFormat = "XML";
      // This is the last field reset. The assignments follow the same order as GetSettingNames and
      // the lookup branches below, which makes checking the eight methods against each other
      // practical when a setting is added or removed.
      xPath = "";
    }

    /// <summary>
    /// Resets one setting, chosen by its spaced display name, to the literal ResetDefaults writes
    /// for it, and returns true. A name that matches nothing changes no field and returns false.
    /// The name is compared with each display name in turn, and the first comparison returning 0
    /// wins. Only spaced forms such as "AWS Role ARN" appear here, so a caller holding a compact
    /// name such as "AWSRoleARN" can pass it through GetCanonicalName first to get the spaced form.
    /// A name near the end, such as "XPath", is reached only after every earlier comparison fails.
    /// </summary>
    public bool ClearSetting(string name) {
      // Example: ClearSetting("Access Key") sets accessKey to "" and returns true at once,
      // skipping all the tests that follow.
      if (TextComparer.Compare(name, "Access Key") == 0) {
        accessKey = "";
        return true;
      }
      if (TextComparer.Compare(name, "Api Key") == 0) {
        apiKey = "";
        return true;
      }
      if (TextComparer.Compare(name, "Auth Key") == 0) {
        authKey = "";
        return true;
      }
      if (TextComparer.Compare(name, "Authorization Header Prefix") == 0) {
        authHeaderPrefix = "";
        return true;
      }
      // Auth Scheme clears to an empty string, not to a named scheme. Contrast Proxy Auth Scheme
      // further down, which clears to "BASIC".
      if (TextComparer.Compare(name, "Auth Scheme") == 0) {
        this.authScheme = "";
        return true;
      }
      if (TextComparer.Compare(name, "Auth Token") == 0) {
        authToken = "";
        return true;
      }
      // AWS Access Key has its own branch and its own field, separate from the plain Access Key
      // above. Clearing one leaves the other's value in place.
      if (TextComparer.Compare(name, "AWS Access Key") == 0) {
        awsAccessKey = "";
        return true;
      }
      if (TextComparer.Compare(name, "AWS Credentials File") == 0) {
        awsCredentialsFile = "";
        return true;
      }
      // The display name keeps the word File although the field is awsCredentialsProfile. Clearing
      // it restores "default", not an empty string.
      if (TextComparer.Compare(name, "AWS Credentials File Profile") == 0) {
        this.awsCredentialsProfile = "default";
        return true;
      }
      if (TextComparer.Compare(name, "AWS External Id") == 0) {
        awsExternalId = "";
        return true;
      }
      if (TextComparer.Compare(name, "AWS Principal ARN") == 0) {
        awsPrincipalArn = "";
        return true;
      }
      // Clearing AWS Region restores "NORTHERNVIRGINIA". The separate Region setting further down
      // clears to an empty string, so the two region values are independent.
      if (TextComparer.Compare(name, "AWS Region") == 0) {
        awsRegion = "NORTHERNVIRGINIA";
        return true;
      }
      if (TextComparer.Compare(name, "AWS Role ARN") == 0) {
        awsRoleArn = "";
        return true;
      }
      if (TextComparer.Compare(name, "AWS Secret Key") == 0) {
        this.awsSecretKey = "";
        return true;
      }
      if (TextComparer.Compare(name, "AWS Session Token") == 0) {
        this.awsSessionToken = "";
        return true;
      }
      if (TextComparer.Compare(name, "AWS Web Identity Token") == 0) {
        awsWebIdentityToken = "";
        return true;
      }
      // Azure Access Key, like AWS Access Key, is a field of its own. Each display name in this
      // method touches exactly one field.
      if (TextComparer.Compare(name, "Azure Access Key") == 0) {
        azureAccessKey = "";
        return true;
      }
      // Clearing Azure Environment restores "GLOBAL" rather than emptying it.
      if (TextComparer.Compare(name, "Azure Environment") == 0) {
        this.azureEnvironment = "GLOBAL";
        return true;
      }
      if (TextComparer.Compare(name, "Azure Shared Access Signature") == 0) {
        azureSharedAccessSignature = "";
        return true;
      }
      if (TextComparer.Compare(name, "Azure Storage Account") == 0) {
        azureStorageAccount = "";
        return true;
      }
      if (TextComparer.Compare(name, "Azure Tenant") == 0) {
        azureTenant = "";
        return true;
      }
      // Flags do not clear to false as a rule. This one becomes false, while Flatten Objects and
      // Include Column Headers below become true.
      if (TextComparer.Compare(name, "Backwards Compatibility Mode") == 0) {
        backwardsCompatibilityMode = false;
        return true;
      }
      if (TextComparer.Compare(name, "Browsable Schemas") == 0) {
        browsableSchemas = "";
        return true;
      }
      // Charset clears back to "UTF-8", the same text ResetDefaults writes.
      if (TextComparer.Compare(name, "Charset") == 0) {
        charset = "UTF-8";
        return true;
      }
      if (TextComparer.Compare(name, "Client Culture") == 0) {
        clientCulture = "";
        return true;
      }
      if (TextComparer.Compare(name, "Culture") == 0) {
        culture = "";
        return true;
      }
      if (TextComparer.Compare(name, "Custom Headers") == 0) {
        customHeaders = "";
        return true;
      }
      if (TextComparer.Compare(name, "Custom Url Params") == 0) {
        customUrlParams = "";
        return true;
      }
      // Data Model clears to "Document".
      if (TextComparer.Compare(name, "Data Model") == 0) {
        dataModel = "Document";
        return true;
      }
      if (TextComparer.Compare(name, "Data Source") == 0) {
        dataSource = "";
        return true;
      }
      // Directory Retrieval Depth clears to the text "-1", keeping its string type, so
      // TryGetSetting afterwards returns a string rather than an int.
      if (TextComparer.Compare(name, "Directory Retrieval Depth") == 0) {
        directoryRetrievalDepth = "-1";
        return true;
      }
      if (TextComparer.Compare(name, "Exclude Files") == 0) {
        excludeFiles = "";
        return true;
      }
      if (TextComparer.Compare(name, "Firewall Password") == 0) {
        firewallPassword = "";
        return true;
      }
      // Firewall Port clears to the int 0. The firewall server, user and password are cleared by
      // their own branches, not together with the port, so clearing the port alone leaves them as
      // they were.
      if (TextComparer.Compare(name, "Firewall Port") == 0) {
        firewallPort = 0;
        return true;
      }
      if (TextComparer.Compare(name, "Firewall Server") == 0) {
        firewallServer = "";
        return true;
      }
      if (TextComparer.Compare(name, "Firewall Type") == 0) {
        firewallType = "NONE";
        return true;
      }
      if (TextComparer.Compare(name, "Firewall User") == 0) {
        firewallUser = "";
        return true;
      }
      if (TextComparer.Compare(name, "Flatten Arrays") == 0) {
        flattenArrays = "";
        return true;
      }
      // Flatten Objects clears to true. After ClearSetting("Flatten Objects"), TryGetSetting with
      // "flattenobjects" returns a boxed true.
      if (TextComparer.Compare(name, "Flatten Objects") == 0) {
        flattenObjects = true;
        return true;
      }
      // The display name here is "FMT", all capitals, and it resets the field fmtMode to
      // "CsvDelimited".
      if (TextComparer.Compare(name, "FMT") == 0) {
        fmtMode = "CsvDelimited";
        return true;
      }
      if (TextComparer.Compare(name, "Folder Id") == 0) {
        folderId = "";
        return true;
      }
      // Format and JSON Format both reset to "JSON", each in its own branch, so clearing one does
      // not clear the other.
      if (TextComparer.Compare(name, "Format") == 0) {
        format = "JSON";
        return true;
      }
      if (TextComparer.Compare(name, "Generate Schema Files") == 0) {
        generateSchemaFiles = "Never";
        return true;
      }
      // Include Column Headers clears to true.
      if (TextComparer.Compare(name, "Include Column Headers") == 0) {
        includeColumnHeaders = true;
        return true;
      }
      if (TextComparer.Compare(name, "Include Dropbox Team Resources") == 0) {
        includeDropboxTeamResources = false;
        return true;
      }
      if (TextComparer.Compare(name, "Include Files") == 0) {
        includeFiles = "";
        return true;
      }
      if (TextComparer.Compare(name, "Include Items From All Drives") == 0) {
        this.includeItemsFromAllDrives = false;
        return true;
      }
      if (TextComparer.Compare(name, "JSON Format") == 0) {
        jsonFormat = "JSON";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos KDC") == 0) {
        kerberosKdc = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Keytab File") == 0) {
        kerberosKeytabFile = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Realm") == 0) {
        kerberosRealm = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Service KDC") == 0) {
        kerberosServiceKdc = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Service Realm") == 0) {
        kerberosServiceRealm = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos SPN") == 0) {
        kerberosSpn = "";
        return true;
      }
      if (TextComparer.Compare(name, "Kerberos Ticket Cache") == 0) {
        kerberosTicketCache = "";
        return true;
      }
      if (TextComparer.Compare(name, "Location") == 0) {
        location = "";
        return true;
      }
      if (TextComparer.Compare(name, "Log Modules") == 0) {
        logModules = "";
        return true;
      }
      // Max Rows clears to the int -1.
      if (TextComparer.Compare(name, "Max Rows") == 0) {
        maxRows = -1;
        return true;
      }
      if (TextComparer.Compare(name, "Metadata Discovery URI") == 0) {
        metadataDiscoveryUri = "";
        return true;
      }
      if (TextComparer.Compare(name, "MFA Serial Number") == 0) {
        mfaSerialNumber = "";
        return true;
      }
      if (TextComparer.Compare(name, "MFA Token") == 0) {
        mfaToken = "";
        return true;
      }
      // The OAuth URL settings clear to empty strings. None of them has a built-in value, unlike
      // the grant type and version branches further down.
      if (TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        oauthAccessTokenUrl = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        oauthAuthorizationUrl = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Client Id") == 0) {
        oauthClientId = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Client Secret") == 0) {
        oauthClientSecret = "";
        return true;
      }
      // OAuth Grant Type clears to "CODE".
      if (TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        oauthGrantType = "CODE";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Include Callback URL") == 0) {
        oauthIncludeCallbackUrl = true;
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Audience") == 0) {
        oauthJwtAudience = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Cert") == 0) {
        oauthJwtCert = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Cert Password") == 0) {
        oauthJwtCertPassword = "";
        return true;
      }
      // The JWT certificate subject clears to "*", not to an empty string.
      if (TextComparer.Compare(name, "OAuth JWT Cert Subject") == 0) {
        oauthJwtCertSubject = "*";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Cert Type") == 0) {
        oauthJwtCertType = "PEMKEY_BLOB";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Encryption") == 0) {
        oauthJwtEncryption = "RS256";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Encryption Key") == 0) {
        oauthJwtEncryptionKey = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Headers") == 0) {
        oauthJwtHeaders = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Issuer") == 0) {
        oauthJwtIssuer = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth JWT Subject") == 0) {
        oauthJwtSubject = "";
        return true;
      }
      // The JWT validity time clears to the int 3600.
      if (TextComparer.Compare(name, "OAuth JWT Validity Time") == 0) {
        oauthJwtValidityTime = 3600;
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Params") == 0) {
        oauthParams = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        oauthPasswordGrantMode = "Post";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Refresh Token URL") == 0) {
        oauthRefreshTokenUrl = "";
        return true;
      }
      if (TextComparer.Compare(name, "OAuth Request Token URL") == 0) {
        oauthRequestTokenUrl = "";
        return true;
      }
      // OAuth Version clears to the text "2.0".
      if (TextComparer.Compare(name, "OAuth Version") == 0) {
        oauthVersion = "2.0";
        return true;
      }
      if (TextComparer.Compare(name, "Oracle Namespace") == 0) {
        oracleNamespace = "";
        return true;
      }
      if (TextComparer.Compare(name, "Other") == 0) {
        other = "";
        return true;
      }
      // The display name is "Pagesize", one word with a lower-case s, and the branch restores
      // pageSize to 1000.
      if (TextComparer.Compare(name, "Pagesize") == 0) {
        pageSize = 1000;
        return true;
      }
      if (TextComparer.Compare(name, "Password") == 0) {
        password = "";
        return true;
      }
      if (TextComparer.Compare(name, "Project Id") == 0) {
        projectId = "";
        return true;
      }
      // Proxy Auth Scheme clears to "BASIC", Proxy Auto Detect to true, Proxy Port to 80 and Proxy
      // SSL Type to "AUTO". The remaining proxy values clear to empty strings.
      if (TextComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        proxyAuthScheme = "BASIC";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Auto Detect") == 0) {
        proxyAutoDetect = true;
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Exceptions") == 0) {
        proxyExceptions = "";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Password") == 0) {
        proxyPassword = "";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Port") == 0) {
        proxyPort = 80;
        return true;
      }
      if (TextComparer.Compare(name, "Proxy Server") == 0) {
        proxyServer = "";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy SSL Type") == 0) {
        proxySslType = "AUTO";
        return true;
      }
      if (TextComparer.Compare(name, "Proxy User") == 0){
        proxyUser = "";
        return true;
      }
      if (TextComparer.Compare(name, "Pseudo Columns") == 0) {
        pseudoColumns = "";
        return true;
      }
      // Qualify Columns clears to lower-case "none".
      if (TextComparer.Compare(name, "Qualify Columns") == 0) {
        qualifyColumns = "none";
        return true;
      }
      if (TextComparer.Compare(name, "Region") == 0) {
        region = "";
        return true;
      }
      // Row Scan Depth clears to the text "100".
      if (TextComparer.Compare(name, "Row Scan Depth") == 0) {
        rowScanDepth = "100";
        return true;
      }
      if (TextComparer.Compare(name, "Scope") == 0) {
        this.scope = "";
        return true;
      }
      // Secret Key clears only secretKey. AWS Secret Key, near the top, has a branch and a field
      // of its own.
      if (TextComparer.Compare(name, "Secret Key") == 0) {
        secretKey = "";
        return true;
      }
      // Server Side Encryption clears to "OFF".
      if (TextComparer.Compare(name, "Server Side Encryption") == 0) {
        serverSideEncryption = "OFF";
        return true;
      }
      // The display name splits "Share Point" into two words, and the value restored is
      // "SharePointOnline".
      if (TextComparer.Compare(name, "Share Point Edition") == 0) {
        this.sharePointEdition = "SharePointOnline";
        return true;
      }
      if (TextComparer.Compare(name, "Simple Upload Limit") == 0) {
        simpleUploadLimit = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSE Context") == 0) {
        this.sseContext = "";
        return true;
      }
      // SSE Enable S3 Bucket Keys clears to false.
      if (TextComparer.Compare(name, "SSE Enable S3 Bucket Keys") == 0) {
        sseEnableS3BucketKeys = false;
        return true;
      }
      if (TextComparer.Compare(name, "SSE Key") == 0) {
        sseKey = "";
        return true;
      }
      // SSH Auth Mode clears to "Password", and SSH Client Cert Type below clears to
      // "PEMKEY_FILE".
      if (TextComparer.Compare(name, "SSH Auth Mode") == 0) {
        this.sshAuthMode = "Password";
        return true;
      }
      if (TextComparer.Compare(name, "SSH Client Cert") == 0) {
        sshClientCert = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSH Client Cert Password") == 0) {
        this.sshClientCertPassword = "";
        return true;
      }
      // The SSH client certificate subject clears to "*", matching the JWT and SSL subject
      // settings.
      if (TextComparer.Compare(name, "SSH Client Cert Subject") == 0) {
        sshClientCertSubject = "*";
        return true;
      }
      if (TextComparer.Compare(name, "SSH Client Cert Type") == 0) {
        sshClientCertType = "PEMKEY_FILE";
        return true;
      }
      if (TextComparer.Compare(name, "SSH Password") == 0) {
        this.sshPassword = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSH User") == 0){
        this.sshUser = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSL Client Cert") == 0) {
        sslClientCert = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSL Client Cert Password") == 0) {
        sslClientCertPassword = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSL Client Cert Subject") == 0) {
        this.sslClientCertSubject = "*";
        return true;
      }
      // The SSL client certificate type clears to "USER".
      if (TextComparer.Compare(name, "SSL Client Cert Type") == 0) {
        sslClientCertType = "USER";
        return true;
      }
      // SSL Mode clears to "AUTOMATIC".
      if (TextComparer.Compare(name, "SSL Mode") == 0) {
        this.sslMode = "AUTOMATIC";
        return true;
      }
      if (TextComparer.Compare(name, "SSL Server Cert") == 0) {
        sslServerCert = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSO Exchange Url") == 0) {
        ssoExchangeUrl = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSO Login URL") == 0) {
        this.ssoLoginUrl = "";
        return true;
      }
      if (TextComparer.Compare(name, "SSO Properties") == 0) {
        this.ssoProperties = "";
        return true;
      }
      if (TextComparer.Compare(name, "Storage Base URL") == 0) {
        storageBaseUrl = "";
        return true;
      }
      if (TextComparer.Compare(name, "Tables") == 0) {
        this.tables = "";
        return true;
      }
      // Temporary Token Duration clears to the string "3600", and Timeout next clears to the int
      // 60.
      if (TextComparer.Compare(name, "Temporary Token Duration") == 0) {
        temporaryTokenDuration = "3600";
        return true;
      }
      if (TextComparer.Compare(name, "Timeout") == 0) {
        timeout = 60;
        return true;
      }
      if (TextComparer.Compare(name, "Type Detection Scheme") == 0) {
        typeDetectionScheme = "RowScan";
        return true;
      }
      if (TextComparer.Compare(name, "URI") == 0) {
        uri = "";
        return true;
      }
      // URI Separator clears to a comma, while URI itself clears to an empty string.
      if (TextComparer.Compare(name, "URI Separator") == 0) {
        uriSeparator = ",";
        return true;
      }
      if (TextComparer.Compare(name, "Use Lake Formation") == 0) {
        useLakeFormation = false;
        return true;
      }
      // User and User Defined Views are separate branches. This one clears only the user field.
      if (TextComparer.Compare(name, "User") == 0) {
        user = "";
        return true;
      }
      if (TextComparer.Compare(name, "User Defined Views") == 0) {
        userDefinedViews = "";
        return true;
      }
      // Use Virtual Hosting clears to true.
      if (TextComparer.Compare(name, "Use Virtual Hosting") == 0) {
        useVirtualHosting = true;
        return true;
      }
      if (TextComparer.Compare(name, "Views") == 0) {
        views = "";
        return true;
      }
      // XML Format clears to "XML".
      if (TextComparer.Compare(name, "XML Format") == 0) {
        xmlFormat = "XML";
        return true;
      }
      if (TextComparer.Compare(name, "XPath") == 0) {
        xPath = "";
        return true;
      }

      // Reached when no display name compared equal. No field has been changed on this path.
      return false;
    }

    /// <summary>
    /// Builds a new list of the spaced display names on each call, in the same order as the
    /// branches of ClearSetting and GetCanonicalName, so a caller may modify the list it gets back
    /// without affecting later calls. These are the forms ClearSetting compares against and
    /// GetCanonicalName returns. They are not the lowercase names TryGetSetting and TrySetSetting
    /// compare against, nor the compact keys AddMissingDefaults writes, so a name from this list
    /// may need GetCanonicalName-style mapping before other use.
    /// </summary>
    public List<string> GetSettingNames() {
      // A setting added to the class needs its display name here, as well as a branch in each
      // lookup method and a block in AddMissingDefaults. A name left out of this list can still be
      // set by name, but it will not be listed.
      return new List<string>{"Access Key", "Api Key", "Auth Key", "Authorization Header Prefix", "Auth Scheme", "Auth Token", "AWS Access Key", "AWS Credentials File", "AWS Credentials File Profile", "AWS External Id", "AWS Principal ARN", "AWS Region", "AWS Role ARN", "AWS Secret Key", "AWS Session Token", "AWS Web Identity Token", "Azure Access Key", "Azure Environment", "Azure Shared Access Signature", "Azure Storage Account", "Azure Tenant", "Backwards Compatibility Mode", "Browsable Schemas", "Charset", "Client Culture", "Culture", "Custom Headers", "Custom Url Params", "Data Model", "Data Source", "Directory Retrieval Depth", "Exclude Files", "Firewall Password", "Firewall Port", "Firewall Server", "Firewall Type", "Firewall User", "Flatten Arrays", "Flatten Objects", "FMT", "Folder Id", "Format", "Generate Schema Files", "Include Column Headers", "Include Dropbox Team Resources", "Include Files", "Include Items From All Drives", "JSON Format", "Kerberos KDC", "Kerberos Keytab File", "Kerberos Realm", "Kerberos Service KDC", "Kerberos Service Realm", "Kerberos SPN", "Kerberos Ticket Cache", "Location", "Log Modules", "Max Rows", "Metadata Discovery URI", "MFA Serial Number", "MFA Token", "OAuth Access Token URL", "OAuth Authorization URL", "OAuth Client Id", "OAuth Client Secret", "OAuth Grant Type", "OAuth Include Callback URL", "OAuth JWT Audience", "OAuth JWT Cert", "OAuth JWT Cert Password", "OAuth JWT Cert Subject", "OAuth JWT Cert Type", "OAuth JWT Encryption", "OAuth JWT Encryption Key", "OAuth JWT Headers", "OAuth JWT Issuer", "OAuth JWT Subject", "OAuth JWT Validity Time", "OAuth Params", "OAuth Password Grant Mode", "OAuth Refresh Token URL", "OAuth Request Token URL", "OAuth Version", "Oracle Namespace", "Other", "Pagesize", "Password", "Project Id", "Proxy Auth Scheme", "Proxy Auto Detect", "Proxy Exceptions", "Proxy Password", "Proxy Port", "Proxy Server", "Proxy SSL Type", "Proxy User", "Pseudo Columns", "Qualify Columns", "Region", "Row Scan Depth", "Scope", "Secret Key", "Server Side Encryption", "Share Point Edition", "Simple Upload Limit", "SSE Context", "SSE Enable S3 Bucket Keys", "SSE Key", "SSH Auth Mode", "SSH Client Cert", "SSH Client Cert Password", "SSH Client Cert Subject", "SSH Client Cert Type", "SSH Password", "SSH User", "SSL Client Cert", "SSL Client Cert Password", "SSL Client Cert Subject", "SSL Client Cert Type", "SSL Mode", "SSL Server Cert", "SSO Exchange Url", "SSO Login URL", "SSO Properties", "Storage Base URL", "Tables", "Temporary Token Duration", "Timeout", "Type Detection Scheme", "URI", "URI Separator", "Use Lake Formation", "User", "User Defined Views", "Use Virtual Hosting", "Views", "XML Format", "XPath"};
    }

    /// <summary>
    /// Answers whether a name belongs to this setting set, accepting either the compact form, such
    /// as "AWSRoleARN", or the spaced display form, "AWS Role ARN". It reads and writes no field.
    /// Its pairs of names follow those in GetCanonicalName in the same order, so the two methods
    /// should be edited together to stay in step.
    /// </summary>
    public bool IsKnownSetting(string name) {
      // Each test ORs the compact and spaced spellings. For "AccessKey" the first comparison
      // returns 0, and short-circuit evaluation skips the second.
      if (TextComparer.Compare(name, "AccessKey") == 0 || TextComparer.Compare(name, "Access Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ApiKey") == 0 || TextComparer.Compare(name, "Api Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AuthKey") == 0 || TextComparer.Compare(name, "Auth Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AuthorizationHeaderPrefix") == 0 || TextComparer.Compare(name, "Authorization Header Prefix") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AuthScheme") == 0 || TextComparer.Compare(name, "Auth Scheme") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AuthToken") == 0 || TextComparer.Compare(name, "Auth Token") == 0) {
        return true;
      }
      // AWS names keep AWS in capitals in both forms, as in "AWSAccessKey" and "AWS Access Key".
      // The lowercase forms used by TryGetSetting, such as "awsaccesskey", are not listed here, so
      // whether they count as known is left to TextComparer.Compare.
      if (TextComparer.Compare(name, "AWSAccessKey") == 0 || TextComparer.Compare(name, "AWS Access Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSCredentialsFile") == 0 || TextComparer.Compare(name, "AWS Credentials File") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSCredentialsFileProfile") == 0 || TextComparer.Compare(name, "AWS Credentials File Profile") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSExternalId") == 0 || TextComparer.Compare(name, "AWS External Id") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSPrincipalARN") == 0 || TextComparer.Compare(name, "AWS Principal ARN") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSRegion") == 0 || TextComparer.Compare(name, "AWS Region") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSRoleARN") == 0 || TextComparer.Compare(name, "AWS Role ARN") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSSecretKey") == 0 || TextComparer.Compare(name, "AWS Secret Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSSessionToken") == 0 || TextComparer.Compare(name, "AWS Session Token") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AWSWebIdentityToken") == 0 || TextComparer.Compare(name, "AWS Web Identity Token") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureAccessKey") == 0 || TextComparer.Compare(name, "Azure Access Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureEnvironment") == 0 || TextComparer.Compare(name, "Azure Environment") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureSharedAccessSignature") == 0 || TextComparer.Compare(name, "Azure Shared Access Signature") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureStorageAccount") == 0 || TextComparer.Compare(name, "Azure Storage Account") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "AzureTenant") == 0 || TextComparer.Compare(name, "Azure Tenant") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "BackwardsCompatibilityMode") == 0 || TextComparer.Compare(name, "Backwards Compatibility Mode") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "BrowsableSchemas") == 0 || TextComparer.Compare(name, "Browsable Schemas") == 0) {
        return true;
      }
      // For one-word settings such as Charset, the compact and spaced spellings are the same text,
      // so both sides of the OR test the same string.
      if (TextComparer.Compare(name, "Charset") == 0 || TextComparer.Compare(name, "Charset") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ClientCulture") == 0 || TextComparer.Compare(name, "Client Culture") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Culture") == 0 || TextComparer.Compare(name, "Culture") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CustomHeaders") == 0 || TextComparer.Compare(name, "Custom Headers") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "CustomUrlParams") == 0 || TextComparer.Compare(name, "Custom Url Params") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "DataModel") == 0 || TextComparer.Compare(name, "Data Model") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "DataSource") == 0 || TextComparer.Compare(name, "Data Source") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "DirectoryRetrievalDepth") == 0 || TextComparer.Compare(name, "Directory Retrieval Depth") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ExcludeFiles") == 0 || TextComparer.Compare(name, "Exclude Files") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallPassword") == 0 || TextComparer.Compare(name, "Firewall Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallPort") == 0 || TextComparer.Compare(name, "Firewall Port") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallServer") == 0 || TextComparer.Compare(name, "Firewall Server") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallType") == 0 || TextComparer.Compare(name, "Firewall Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FirewallUser") == 0 || TextComparer.Compare(name, "Firewall User") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FlattenArrays") == 0 || TextComparer.Compare(name, "Flatten Arrays") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FlattenObjects") == 0 || TextComparer.Compare(name, "Flatten Objects") == 0) {
        return true;
      }
      // The FMT setting has a single spelling here. The field name fmtMode is not among the names
      // tested.
      if (TextComparer.Compare(name, "FMT") == 0 || TextComparer.Compare(name, "FMT") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "FolderId") == 0 || TextComparer.Compare(name, "Folder Id") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Format") == 0 || TextComparer.Compare(name, "Format") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "GenerateSchemaFiles") == 0 || TextComparer.Compare(name, "Generate Schema Files") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "IncludeColumnHeaders") == 0 || TextComparer.Compare(name, "Include Column Headers") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "IncludeDropboxTeamResources") == 0 || TextComparer.Compare(name, "Include Dropbox Team Resources") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "IncludeFiles") == 0 || TextComparer.Compare(name, "Include Files") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "IncludeItemsFromAllDrives") == 0 || TextComparer.Compare(name, "Include Items From All Drives") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "JSONFormat") == 0 || TextComparer.Compare(name, "JSON Format") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosKDC") == 0 || TextComparer.Compare(name, "Kerberos KDC") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosKeytabFile") == 0 || TextComparer.Compare(name, "Kerberos Keytab File") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosRealm") == 0 || TextComparer.Compare(name, "Kerberos Realm") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosServiceKDC") == 0 || TextComparer.Compare(name, "Kerberos Service KDC") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosServiceRealm") == 0 || TextComparer.Compare(name, "Kerberos Service Realm") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosSPN") == 0 || TextComparer.Compare(name, "Kerberos SPN") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "KerberosTicketCache") == 0 || TextComparer.Compare(name, "Kerberos Ticket Cache") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Location") == 0 || TextComparer.Compare(name, "Location") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "LogModules") == 0 || TextComparer.Compare(name, "Log Modules") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MaxRows") == 0 || TextComparer.Compare(name, "Max Rows") == 0) {
        return true;
      }
      // The compact form keeps URI in capitals, "MetadataDiscoveryURI", matching the key
      // AddMissingDefaults writes for this setting.
      if (TextComparer.Compare(name, "MetadataDiscoveryURI") == 0 || TextComparer.Compare(name, "Metadata Discovery URI") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MFASerialNumber") == 0 || TextComparer.Compare(name, "MFA Serial Number") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "MFAToken") == 0 || TextComparer.Compare(name, "MFA Token") == 0) {
        return true;
      }
      // The OAuth URL settings capitalise URL fully in the compact form, as in
      // "OAuthAccessTokenURL", and so do the JWT ones with JWT, as in "OAuthJWTAudience".
      if (TextComparer.Compare(name, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthClientId") == 0 || TextComparer.Compare(name, "OAuth Client Id") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthClientSecret") == 0 || TextComparer.Compare(name, "OAuth Client Secret") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthGrantType") == 0 || TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthIncludeCallbackURL") == 0 || TextComparer.Compare(name, "OAuth Include Callback URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTAudience") == 0 || TextComparer.Compare(name, "OAuth JWT Audience") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTCert") == 0 || TextComparer.Compare(name, "OAuth JWT Cert") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTCertPassword") == 0 || TextComparer.Compare(name, "OAuth JWT Cert Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTCertSubject") == 0 || TextComparer.Compare(name, "OAuth JWT Cert Subject") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTCertType") == 0 || TextComparer.Compare(name, "OAuth JWT Cert Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTEncryption") == 0 || TextComparer.Compare(name, "OAuth JWT Encryption") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTEncryptionKey") == 0 || TextComparer.Compare(name, "OAuth JWT Encryption Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTHeaders") == 0 || TextComparer.Compare(name, "OAuth JWT Headers") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTIssuer") == 0 || TextComparer.Compare(name, "OAuth JWT Issuer") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTSubject") == 0 || TextComparer.Compare(name, "OAuth JWT Subject") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthJWTValidityTime") == 0 || TextComparer.Compare(name, "OAuth JWT Validity Time") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthParams") == 0 || TextComparer.Compare(name, "OAuth Params") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(name, "OAuth Refresh Token URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthRequestTokenURL") == 0 || TextComparer.Compare(name, "OAuth Request Token URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OAuthVersion") == 0 || TextComparer.Compare(name, "OAuth Version") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "OracleNamespace") == 0 || TextComparer.Compare(name, "Oracle Namespace") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Other") == 0 || TextComparer.Compare(name, "Other") == 0) {
        return true;
      }
      // Pagesize has only its one-word spelling. "Page Size" with a space is not among the tested
      // names.
      if (TextComparer.Compare(name, "Pagesize") == 0 || TextComparer.Compare(name, "Pagesize") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Password") == 0 || TextComparer.Compare(name, "Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProjectId") == 0 || TextComparer.Compare(name, "Project Id") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyAuthScheme") == 0 || TextComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyAutoDetect") == 0 || TextComparer.Compare(name, "Proxy Auto Detect") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyExceptions") == 0 || TextComparer.Compare(name, "Proxy Exceptions") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyPassword") == 0 || TextComparer.Compare(name, "Proxy Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyPort") == 0 || TextComparer.Compare(name, "Proxy Port") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyServer") == 0 || TextComparer.Compare(name, "Proxy Server") == 0) {
        return true;
      }
      // The compact proxy SSL name is "ProxySSLType", with SSL in capitals.
      if (TextComparer.Compare(name, "ProxySSLType") == 0 || TextComparer.Compare(name, "Proxy SSL Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ProxyUser") == 0 || TextComparer.Compare(name, "Proxy User") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "PseudoColumns") == 0 || TextComparer.Compare(name, "Pseudo Columns") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "QualifyColumns") == 0 || TextComparer.Compare(name, "Qualify Columns") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Region") == 0 || TextComparer.Compare(name, "Region") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "RowScanDepth") == 0 || TextComparer.Compare(name, "Row Scan Depth") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Scope") == 0 || TextComparer.Compare(name, "Scope") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SecretKey") == 0 || TextComparer.Compare(name, "Secret Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "ServerSideEncryption") == 0 || TextComparer.Compare(name, "Server Side Encryption") == 0) {
        return true;
      }
      // "SharePointEdition" is the compact form and "Share Point Edition" the spaced one, and both
      // are accepted.
      if (TextComparer.Compare(name, "SharePointEdition") == 0 || TextComparer.Compare(name, "Share Point Edition") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SimpleUploadLimit") == 0 || TextComparer.Compare(name, "Simple Upload Limit") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSEContext") == 0 || TextComparer.Compare(name, "SSE Context") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSEEnableS3BucketKeys") == 0 || TextComparer.Compare(name, "SSE Enable S3 Bucket Keys") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSEKey") == 0 || TextComparer.Compare(name, "SSE Key") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSHAuthMode") == 0 || TextComparer.Compare(name, "SSH Auth Mode") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSHClientCert") == 0 || TextComparer.Compare(name, "SSH Client Cert") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSHClientCertPassword") == 0 || TextComparer.Compare(name, "SSH Client Cert Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSHClientCertSubject") == 0 || TextComparer.Compare(name, "SSH Client Cert Subject") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSHClientCertType") == 0 || TextComparer.Compare(name, "SSH Client Cert Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSHPassword") == 0 || TextComparer.Compare(name, "SSH Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSHUser") == 0 || TextComparer.Compare(name, "SSH User") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCert") == 0 || TextComparer.Compare(name, "SSL Client Cert") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCertPassword") == 0 || TextComparer.Compare(name, "SSL Client Cert Password") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCertSubject") == 0 || TextComparer.Compare(name, "SSL Client Cert Subject") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLClientCertType") == 0 || TextComparer.Compare(name, "SSL Client Cert Type") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLMode") == 0 || TextComparer.Compare(name, "SSL Mode") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSLServerCert") == 0 || TextComparer.Compare(name, "SSL Server Cert") == 0) {
        return true;
      }
      // SSO Exchange Url keeps "Url" in mixed case in both forms, unlike "SSOLoginURL" below. Each
      // spelling is passed to TextComparer.Compare exactly as written.
      if (TextComparer.Compare(name, "SSOExchangeUrl") == 0 || TextComparer.Compare(name, "SSO Exchange Url") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSOLoginURL") == 0 || TextComparer.Compare(name, "SSO Login URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "SSOProperties") == 0 || TextComparer.Compare(name, "SSO Properties") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "StorageBaseURL") == 0 || TextComparer.Compare(name, "Storage Base URL") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Tables") == 0 || TextComparer.Compare(name, "Tables") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "TemporaryTokenDuration") == 0 || TextComparer.Compare(name, "Temporary Token Duration") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Timeout") == 0 || TextComparer.Compare(name, "Timeout") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "TypeDetectionScheme") == 0 || TextComparer.Compare(name, "Type Detection Scheme") == 0) {
        return true;
      }
      // URI is tested before URISeparator, but the order carries no weight in this method, since
      // every matching branch only returns true.
      if (TextComparer.Compare(name, "URI") == 0 || TextComparer.Compare(name, "URI") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "URISeparator") == 0 || TextComparer.Compare(name, "URI Separator") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UseLakeFormation") == 0 || TextComparer.Compare(name, "Use Lake Formation") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "User") == 0 || TextComparer.Compare(name, "User") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UserDefinedViews") == 0 || TextComparer.Compare(name, "User Defined Views") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "UseVirtualHosting") == 0 || TextComparer.Compare(name, "Use Virtual Hosting") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "Views") == 0 || TextComparer.Compare(name, "Views") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "XMLFormat") == 0 || TextComparer.Compare(name, "XML Format") == 0) {
        return true;
      }
      if (TextComparer.Compare(name, "XPath") == 0 || TextComparer.Compare(name, "XPath") == 0) {
        return true;
      }

      // Returned when neither spelling of any setting compared equal. Callers can take this to
      // mean an unrecognised setting name.
      return false;
    }

    /// <summary>
    /// Looks up one setting by its lowercase compact name, such as "awsrolearn" for "AWS Role ARN",
    /// and hands back the field's current value as an object. It returns true on a match and false
    /// otherwise. Text settings come back as strings, and int settings such as firewallport,
    /// maxrows, pagesize and timeout come back as boxed Int32 values. Flags such as flattenobjects
    /// come back as boxed Boolean values, so a caller must cast according to the setting. A boxed
    /// int or bool is a copy taken at the call, so a later TrySetSetting does not change an object
    /// already returned.
    /// </summary>
    public bool TryGetSetting(string name, out object value) {
      // value is set to null before any test, so a false return always leaves it null. This also
      // meets the language rule that an out parameter be assigned on every path.
      value = null;
      // Example: after ResetDefaults, TryGetSetting("accesskey", out v) sets v to "" and returns
      // true.
      if (TextComparer.Compare(name, "accesskey") == 0) {
        value = accessKey;
        return true;
      }
      if (TextComparer.Compare(name, "apikey") == 0) {
        value = apiKey;
        return true;
      }
      if (TextComparer.Compare(name, "authkey") == 0) {
        value = authKey;
        return true;
      }
      if (TextComparer.Compare(name, "authorizationheaderprefix") == 0) {
        value = authHeaderPrefix;
        return true;
      }
      // authscheme reads this.authScheme. The this qualifier, used on some fields and not others,
      // makes no difference to the value returned.
      if (TextComparer.Compare(name, "authscheme") == 0) {
        value = this.authScheme;
        return true;
      }
      if (TextComparer.Compare(name, "authtoken") == 0) {
        value = authToken;
        return true;
      }
      // awsaccesskey reads a different field from accesskey above, so the two names return
      // independent values.
      if (TextComparer.Compare(name, "awsaccesskey") == 0) {
        value = awsAccessKey;
        return true;
      }
      if (TextComparer.Compare(name, "awscredentialsfile") == 0) {
        value = awsCredentialsFile;
        return true;
      }
      // The lowercase name keeps the word file, "awscredentialsfileprofile", while the value comes
      // from awsCredentialsProfile. After ResetDefaults this yields "default".
      if (TextComparer.Compare(name, "awscredentialsfileprofile") == 0) {
        value = this.awsCredentialsProfile;
        return true;
      }
      if (TextComparer.Compare(name, "awsexternalid") == 0) {
        value = awsExternalId;
        return true;
      }
      if (TextComparer.Compare(name, "awsprincipalarn") == 0) {
        value = awsPrincipalArn;
        return true;
      }
      // awsregion returns "NORTHERNVIRGINIA" after ResetDefaults, whereas region further down
      // returns an empty string.
      if (TextComparer.Compare(name, "awsregion") == 0) {
        value = awsRegion;
        return true;
      }
      if (TextComparer.Compare(name, "awsrolearn") == 0) {
        value = awsRoleArn;
        return true;
      }
      // Credential settings such as awssecretkey come back as plain strings, like any other text
      // setting. The method treats them no differently.
      if (TextComparer.Compare(name, "awssecretkey") == 0) {
        value = this.awsSecretKey;
        return true;
      }
      if (TextComparer.Compare(name, "awssessiontoken") == 0) {
        value = this.awsSessionToken;
        return true;
      }
      if (TextComparer.Compare(name, "awswebidentitytoken") == 0) {
        value = awsWebIdentityToken;
        return true;
      }
      if (TextComparer.Compare(name, "azureaccesskey") == 0) {
        value = azureAccessKey;
        return true;
      }
      if (TextComparer.Compare(name, "azureenvironment") == 0) {
        value = this.azureEnvironment;
        return true;
      }
      if (TextComparer.Compare(name, "azuresharedaccesssignature") == 0) {
        value = azureSharedAccessSignature;
        return true;
      }
      if (TextComparer.Compare(name, "azurestorageaccount") == 0) {
        value = azureStorageAccount;
        return true;
      }
      if (TextComparer.Compare(name, "azuretenant") == 0) {
        value = azureTenant;
        return true;
      }
      // Assigning a bool field to the object out parameter boxes it, so after ResetDefaults the
      // caller receives a boxed false, not the string "False".
      if (TextComparer.Compare(name, "backwardscompatibilitymode") == 0) {
        value = backwardsCompatibilityMode;
        return true;
      }
      if (TextComparer.Compare(name, "browsableschemas") == 0) {
        value = browsableSchemas;
        return true;
      }
      if (TextComparer.Compare(name, "charset") == 0) {
        value = charset;
        return true;
      }
      if (TextComparer.Compare(name, "clientculture") == 0) {
        value = clientCulture;
        return true;
      }
      if (TextComparer.Compare(name, "culture") == 0) {
        value = culture;
        return true;
      }
      if (TextComparer.Compare(name, "customheaders") == 0) {
        value = customHeaders;
        return true;
      }
      if (TextComparer.Compare(name, "customurlparams") == 0) {
        value = customUrlParams;
        return true;
      }
      if (TextComparer.Compare(name, "datamodel") == 0) {
        value = dataModel;
        return true;
      }
      if (TextComparer.Compare(name, "datasource") == 0) {
        value = dataSource;
        return true;
      }
      if (TextComparer.Compare(name, "directoryretrievaldepth") == 0) {
        value = directoryRetrievalDepth;
        return true;
      }
      if (TextComparer.Compare(name, "excludefiles") == 0) {
        value = excludeFiles;
        return true;
      }
      if (TextComparer.Compare(name, "firewallpassword") == 0) {
        value = firewallPassword;
        return true;
      }
      // firewallport returns a boxed int. Casting the result with (string) would throw an
      // InvalidCastException, while (int) gives 0 after ResetDefaults.
      if (TextComparer.Compare(name, "firewallport") == 0) {
        value = firewallPort;
        return true;
      }
      if (TextComparer.Compare(name, "firewallserver") == 0) {
        value = firewallServer;
        return true;
      }
      if (TextComparer.Compare(name, "firewalltype") == 0) {
        value = firewallType;
        return true;
      }
      if (TextComparer.Compare(name, "firewalluser") == 0) {
        value = firewallUser;
        return true;
      }
      if (TextComparer.Compare(name, "flattenarrays") == 0) {
        value = flattenArrays;
        return true;
      }
      if (TextComparer.Compare(name, "flattenobjects") == 0) {
        value = flattenObjects;
        return true;
      }
      // The name "fmt" returns the fmtMode field, "CsvDelimited" by default.
      if (TextComparer.Compare(name, "fmt") == 0) {
        value = fmtMode;
        return true;
      }
      if (TextComparer.Compare(name, "folderid") == 0) {
        value = folderId;
        return true;
      }
      // format and jsonformat each return their own field, though both hold "JSON" after
      // ResetDefaults.
      if (TextComparer.Compare(name, "format") == 0) {
        value = format;
        return true;
      }
      if (TextComparer.Compare(name, "generateschemafiles") == 0) {
        value = generateSchemaFiles;
        return true;
      }
      // includecolumnheaders returns a boxed true after ResetDefaults, as it is one of the flags
      // defaulting to true.
      if (TextComparer.Compare(name, "includecolumnheaders") == 0) {
        value = includeColumnHeaders;
        return true;
      }
      if (TextComparer.Compare(name, "includedropboxteamresources") == 0) {
        value = includeDropboxTeamResources;
        return true;
      }
      if (TextComparer.Compare(name, "includefiles") == 0) {
        value = includeFiles;
        return true;
      }
      if (TextComparer.Compare(name, "includeitemsfromalldrives") == 0) {
        value = this.includeItemsFromAllDrives;
        return true;
      }
      if (TextComparer.Compare(name, "jsonformat") == 0) {
        value = jsonFormat;
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskdc") == 0) {
        value = kerberosKdc;
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskeytabfile") == 0) {
        value = kerberosKeytabFile;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosrealm") == 0) {
        value = kerberosRealm;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicekdc") == 0) {
        value = kerberosServiceKdc;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicerealm") == 0) {
        value = kerberosServiceRealm;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosspn") == 0) {
        value = kerberosSpn;
        return true;
      }
      if (TextComparer.Compare(name, "kerberosticketcache") == 0) {
        value = kerberosTicketCache;
        return true;
      }
      if (TextComparer.Compare(name, "location") == 0) {
        value = location;
        return true;
      }
      if (TextComparer.Compare(name, "logmodules") == 0) {
        value = logModules;
        return true;
      }
      // maxrows returns a boxed int, -1 after ResetDefaults, while directoryretrievaldepth above
      // returns the string "-1".
      if (TextComparer.Compare(name, "maxrows") == 0) {
        value = maxRows;
        return true;
      }
      if (TextComparer.Compare(name, "metadatadiscoveryuri") == 0) {
        value = metadataDiscoveryUri;
        return true;
      }
      if (TextComparer.Compare(name, "mfaserialnumber") == 0) {
        value = mfaSerialNumber;
        return true;
      }
      if (TextComparer.Compare(name, "mfatoken") == 0) {
        value = mfaToken;
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstokenurl") == 0) {
        value = oauthAccessTokenUrl;
        return true;
      }
      if (TextComparer.Compare(name, "oauthauthorizationurl") == 0) {
        value = oauthAuthorizationUrl;
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientid") == 0) {
        value = oauthClientId;
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientsecret") == 0) {
        value = oauthClientSecret;
        return true;
      }
      if (TextComparer.Compare(name, "oauthgranttype") == 0) {
        value = oauthGrantType;
        return true;
      }
      // oauthincludecallbackurl returns a boxed true by default.
      if (TextComparer.Compare(name, "oauthincludecallbackurl") == 0) {
        value = oauthIncludeCallbackUrl;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtaudience") == 0) {
        value = oauthJwtAudience;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcert") == 0) {
        value = oauthJwtCert;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcertpassword") == 0) {
        value = oauthJwtCertPassword;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcertsubject") == 0) {
        value = oauthJwtCertSubject;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcerttype") == 0) {
        value = oauthJwtCertType;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtencryption") == 0) {
        value = oauthJwtEncryption;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtencryptionkey") == 0) {
        value = oauthJwtEncryptionKey;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtheaders") == 0) {
        value = oauthJwtHeaders;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtissuer") == 0) {
        value = oauthJwtIssuer;
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtsubject") == 0) {
        value = oauthJwtSubject;
        return true;
      }
      // oauthjwtvaliditytime returns a boxed int 3600 by default, whereas temporarytokenduration
      // further down returns the string "3600".
      if (TextComparer.Compare(name, "oauthjwtvaliditytime") == 0) {
        value = oauthJwtValidityTime;
        return true;
      }
      if (TextComparer.Compare(name, "oauthparams") == 0) {
        value = oauthParams;
        return true;
      }
      if (TextComparer.Compare(name, "oauthpasswordgrantmode") == 0) {
        value = oauthPasswordGrantMode;
        return true;
      }
      if (TextComparer.Compare(name, "oauthrefreshtokenurl") == 0) {
        value = oauthRefreshTokenUrl;
        return true;
      }
      if (TextComparer.Compare(name, "oauthrequesttokenurl") == 0) {
        value = oauthRequestTokenUrl;
        return true;
      }
      if (TextComparer.Compare(name, "oauthversion") == 0) {
        value = oauthVersion;
        return true;
      }
      if (TextComparer.Compare(name, "oraclenamespace") == 0) {
        value = oracleNamespace;
        return true;
      }
      if (TextComparer.Compare(name, "other") == 0) {
        value = other;
        return true;
      }
      // pagesize returns the pageSize field as a boxed int, 1000 after ResetDefaults.
      if (TextComparer.Compare(name, "pagesize") == 0) {
        value = pageSize;
        return true;
      }
      if (TextComparer.Compare(name, "password") == 0) {
        value = password;
        return true;
      }
      if (TextComparer.Compare(name, "projectid") == 0) {
        value = projectId;
        return true;
      }
      if (TextComparer.Compare(name, "proxyauthscheme") == 0) {
        value = proxyAuthScheme;
        return true;
      }
      if (TextComparer.Compare(name, "proxyautodetect") == 0) {
        value = proxyAutoDetect;
        return true;
      }
      if (TextComparer.Compare(name, "proxyexceptions") == 0) {
        value = proxyExceptions;
        return true;
      }
      if (TextComparer.Compare(name, "proxypassword") == 0) {
        value = proxyPassword;
        return true;
      }
      // proxyport returns a boxed int, 80 after ResetDefaults.
      if (TextComparer.Compare(name, "proxyport") == 0) {
        value = proxyPort;
        return true;
      }
      if (TextComparer.Compare(name, "proxyserver") == 0) {
        value = proxyServer;
        return true;
      }
      if (TextComparer.Compare(name, "proxyssltype") == 0) {
        value = proxySslType;
        return true;
      }
      if (TextComparer.Compare(name, "proxyuser") == 0) {
        value = proxyUser;
        return true;
      }
      if (TextComparer.Compare(name, "pseudocolumns") == 0) {
        value = pseudoColumns;
        return true;
      }
      if (TextComparer.Compare(name, "qualifycolumns") == 0) {
        value = qualifyColumns;
        return true;
      }
      if (TextComparer.Compare(name, "region") == 0) {
        value = region;
        return true;
      }
      // rowscandepth returns a string, "100" by default, not an int.
      if (TextComparer.Compare(name, "rowscandepth") == 0) {
        value = rowScanDepth;
        return true;
      }
      if (TextComparer.Compare(name, "scope") == 0) {
        value = this.scope;
        return true;
      }
      if (TextComparer.Compare(name, "secretkey") == 0) {
        value = secretKey;
        return true;
      }
      if (TextComparer.Compare(name, "serversideencryption") == 0) {
        value = serverSideEncryption;
        return true;
      }
      if (TextComparer.Compare(name, "sharepointedition") == 0) {
        value = this.sharePointEdition;
        return true;
      }
      if (TextComparer.Compare(name, "simpleuploadlimit") == 0) {
        value = simpleUploadLimit;
        return true;
      }
      if (TextComparer.Compare(name, "ssecontext") == 0) {
        value = this.sseContext;
        return true;
      }
      // The lowercase name keeps the digit 3, "sseenables3bucketkeys", and the value is a boxed
      // bool.
      if (TextComparer.Compare(name, "sseenables3bucketkeys") == 0) {
        value = sseEnableS3BucketKeys;
        return true;
      }
      if (TextComparer.Compare(name, "ssekey") == 0) {
        value = sseKey;
        return true;
      }
      if (TextComparer.Compare(name, "sshauthmode") == 0) {
        value = this.sshAuthMode;
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcert") == 0) {
        value = sshClientCert;
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcertpassword") == 0) {
        value = this.sshClientCertPassword;
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcertsubject") == 0) {
        value = sshClientCertSubject;
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcerttype") == 0) {
        value = sshClientCertType;
        return true;
      }
      if (TextComparer.Compare(name, "sshpassword") == 0) {
        value = this.sshPassword;
        return true;
      }
      if (TextComparer.Compare(name, "sshuser") == 0) {
        value = this.sshUser;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcert") == 0) {
        value = sslClientCert;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertpassword") == 0) {
        value = sslClientCertPassword;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertsubject") == 0) {
        value = this.sslClientCertSubject;
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcerttype") == 0) {
        value = sslClientCertType;
        return true;
      }
      // sslmode returns this.sslMode, "AUTOMATIC" after ResetDefaults.
      if (TextComparer.Compare(name, "sslmode") == 0) {
        value = this.sslMode;
        return true;
      }
      if (TextComparer.Compare(name, "sslservercert") == 0) {
        value = sslServerCert;
        return true;
      }
      if (TextComparer.Compare(name, "ssoexchangeurl") == 0) {
        value = ssoExchangeUrl;
        return true;
      }
      if (TextComparer.Compare(name, "ssologinurl") == 0) {
        value = this.ssoLoginUrl;
        return true;
      }
      if (TextComparer.Compare(name, "ssoproperties") == 0) {
        value = this.ssoProperties;
        return true;
      }
      if (TextComparer.Compare(name, "storagebaseurl") == 0) {
        value = storageBaseUrl;
        return true;
      }
      if (TextComparer.Compare(name, "tables") == 0) {
        value = this.tables;
        return true;
      }
      if (TextComparer.Compare(name, "temporarytokenduration") == 0) {
        value = temporaryTokenDuration;
        return true;
      }
      // timeout returns a boxed int, 60 after ResetDefaults.
      if (TextComparer.Compare(name, "timeout") == 0) {
        value = timeout;
        return true;
      }
      if (TextComparer.Compare(name, "typedetectionscheme") == 0) {
        value = typeDetectionScheme;
        return true;
      }
      // uri and uriseparator are distinct names. "uri" returns the URI text, and "uriseparator"
      // returns the separator, a comma by default.
      if (TextComparer.Compare(name, "uri") == 0) {
        value = uri;
        return true;
      }
      if (TextComparer.Compare(name, "uriseparator") == 0) {
        value = uriSeparator;
        return true;
      }
      if (TextComparer.Compare(name, "uselakeformation") == 0) {
        value = useLakeFormation;
        return true;
      }
      if (TextComparer.Compare(name, "user") == 0) {
        value = user;
        return true;
      }
      if (TextComparer.Compare(name, "userdefinedviews") == 0) {
        value = userDefinedViews;
        return true;
      }
      // usevirtualhosting returns a boxed true after ResetDefaults.
      if (TextComparer.Compare(name, "usevirtualhosting") == 0) {
        value = useVirtualHosting;
        return true;
      }
      if (TextComparer.Compare(name, "views") == 0) {
        value = views;
        return true;
      }
      if (TextComparer.Compare(name, "xmlformat") == 0) {
        value = xmlFormat;
        return true;
      }
      // This is the last name tested. A lowercase name that missed every earlier branch is
      // compared here before the method gives up.
      if (TextComparer.Compare(name, "xpath") == 0) {
        value = xPath;
        return true;
      }

      // No name matched. value keeps the null it was given at the top, and no field was read.
      return false;
    }

    /// <summary>
    /// Stores a value in one setting chosen by its lowercase compact name and returns true, or
    /// returns false and changes nothing when no name matches. The value is converted to the
    /// field's type with System.Convert: ToString for text settings, ToInt32 for int settings and
    /// ToBoolean for flags. A conversion can throw, for example a FormatException for ToInt32 of
    /// "abc" or ToBoolean of "yes". The exception leaves the method before true is returned and
    /// before the field is assigned, since the assignment takes the already converted value. No
    /// allowed-value check is made, so "xyz" is stored as given for sslmode.
    /// </summary>
    public bool TrySetSetting(string name, object value) {
      // Example: TrySetSetting("accesskey", 123) stores the text "123", because Convert.ToString
      // turns the int into its string form. TrySetSetting("accesskey", null) stores an empty
      // string, because Convert.ToString returns String.Empty for a null object.
      if (TextComparer.Compare(name, "accesskey") == 0) {
        accessKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "apikey") == 0) {
        apiKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "authkey") == 0) {
        authKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "authorizationheaderprefix") == 0) {
        authHeaderPrefix = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "authscheme") == 0) {
        this.authScheme = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "authtoken") == 0) {
        authToken = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awsaccesskey") == 0) {
        awsAccessKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awscredentialsfile") == 0) {
        awsCredentialsFile = System.Convert.ToString(value);
        return true;
      }
      // "awscredentialsfileprofile" writes awsCredentialsProfile. Passing null here stores an
      // empty string and replaces the "default" profile rather than restoring it. Only
      // ClearSetting and ResetDefaults put "default" back.
      if (TextComparer.Compare(name, "awscredentialsfileprofile") == 0) {
        this.awsCredentialsProfile = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awsexternalid") == 0) {
        awsExternalId = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awsprincipalarn") == 0) {
        awsPrincipalArn = System.Convert.ToString(value);
        return true;
      }
      // awsregion is stored as text with no check, so "us-east-1" is kept exactly as given, beside
      // the upper-case default.
      if (TextComparer.Compare(name, "awsregion") == 0) {
        awsRegion = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awsrolearn") == 0) {
        awsRoleArn = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awssecretkey") == 0) {
        this.awsSecretKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awssessiontoken") == 0) {
        this.awsSessionToken = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "awswebidentitytoken") == 0) {
        awsWebIdentityToken = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "azureaccesskey") == 0) {
        azureAccessKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "azureenvironment") == 0) {
        this.azureEnvironment = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "azuresharedaccesssignature") == 0) {
        azureSharedAccessSignature = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "azurestorageaccount") == 0) {
        azureStorageAccount = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "azuretenant") == 0) {
        azureTenant = System.Convert.ToString(value);
        return true;
      }
      // Convert.ToBoolean accepts a bool, a number where zero means false and anything else true,
      // or the strings "True" and "False" in any letter case with surrounding white space. Null
      // gives false, and other text such as "yes" or "1" throws a FormatException.
      if (TextComparer.Compare(name, "backwardscompatibilitymode") == 0) {
        backwardsCompatibilityMode = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "browsableschemas") == 0) {
        browsableSchemas = System.Convert.ToString(value);
        return true;
      }
      // charset is stored as text without checking that it names an encoding, so "UTF8" and
      // "utf-8" are both kept as given.
      if (TextComparer.Compare(name, "charset") == 0) {
        charset = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "clientculture") == 0) {
        clientCulture = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "culture") == 0) {
        culture = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "customheaders") == 0) {
        customHeaders = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "customurlparams") == 0) {
        customUrlParams = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "datamodel") == 0) {
        dataModel = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "datasource") == 0) {
        dataSource = System.Convert.ToString(value);
        return true;
      }
      // directoryretrievaldepth is a text setting even though its default looks numeric, so 5 is
      // stored as "5" and "abc" is stored without error.
      if (TextComparer.Compare(name, "directoryretrievaldepth") == 0) {
        directoryRetrievalDepth = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "excludefiles") == 0) {
        excludeFiles = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewallpassword") == 0) {
        firewallPassword = System.Convert.ToString(value);
        return true;
      }
      // Convert.ToInt32 accepts an int, a string of digits such as "8080", or another numeric
      // type. A double is rounded to the nearest integer with halves going to the even one, a
      // value beyond the Int32 range throws an OverflowException, and null gives 0.
      if (TextComparer.Compare(name, "firewallport") == 0) {
        firewallPort = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewallserver") == 0) {
        firewallServer = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewalltype") == 0) {
        firewallType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "firewalluser") == 0) {
        firewallUser = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "flattenarrays") == 0) {
        flattenArrays = System.Convert.ToString(value);
        return true;
      }
      // Setting flattenobjects from the string "false" stores false. TryGetSetting then returns a
      // boxed false, and AddMissingDefaults, when the key is absent, writes "False".
      if (TextComparer.Compare(name, "flattenobjects") == 0) {
        flattenObjects = System.Convert.ToBoolean(value);
        return true;
      }
      // The name "fmt" writes the field fmtMode.
      if (TextComparer.Compare(name, "fmt") == 0) {
        fmtMode = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "folderid") == 0) {
        folderId = System.Convert.ToString(value);
        return true;
      }
      // format is stored as text, separate from jsonformat, so changing one leaves the other at
      // its current value.
      if (TextComparer.Compare(name, "format") == 0) {
        format = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "generateschemafiles") == 0) {
        generateSchemaFiles = System.Convert.ToString(value);
        return true;
      }
      // includecolumnheaders goes through ToBoolean, so the string "False" stores false and a
      // missing value given as null also stores false.
      if (TextComparer.Compare(name, "includecolumnheaders") == 0) {
        includeColumnHeaders = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "includedropboxteamresources") == 0) {
        includeDropboxTeamResources = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "includefiles") == 0) {
        includeFiles = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "includeitemsfromalldrives") == 0) {
        this.includeItemsFromAllDrives = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "jsonformat") == 0) {
        jsonFormat = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskdc") == 0) {
        kerberosKdc = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberoskeytabfile") == 0) {
        kerberosKeytabFile = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosrealm") == 0) {
        kerberosRealm = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicekdc") == 0) {
        kerberosServiceKdc = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosservicerealm") == 0) {
        kerberosServiceRealm = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosspn") == 0) {
        kerberosSpn = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "kerberosticketcache") == 0) {
        kerberosTicketCache = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "location") == 0) {
        location = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "logmodules") == 0) {
        logModules = System.Convert.ToString(value);
        return true;
      }
      // maxrows goes through Convert.ToInt32, so "-1" and -1 both store -1, while "many" throws a
      // FormatException and leaves maxRows unchanged.
      if (TextComparer.Compare(name, "maxrows") == 0) {
        maxRows = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "metadatadiscoveryuri") == 0) {
        metadataDiscoveryUri = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "mfaserialnumber") == 0) {
        mfaSerialNumber = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "mfatoken") == 0) {
        mfaToken = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthaccesstokenurl") == 0) {
        oauthAccessTokenUrl = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthauthorizationurl") == 0) {
        oauthAuthorizationUrl = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientid") == 0) {
        oauthClientId = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthclientsecret") == 0) {
        oauthClientSecret = System.Convert.ToString(value);
        return true;
      }
      // oauthgranttype is stored as text, so a value in lower case is kept in lower case and not
      // mapped to "CODE".
      if (TextComparer.Compare(name, "oauthgranttype") == 0) {
        oauthGrantType = System.Convert.ToString(value);
        return true;
      }
      // oauthincludecallbackurl goes through ToBoolean, so the int 0 stores false and any other
      // number stores true.
      if (TextComparer.Compare(name, "oauthincludecallbackurl") == 0) {
        oauthIncludeCallbackUrl = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtaudience") == 0) {
        oauthJwtAudience = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcert") == 0) {
        oauthJwtCert = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcertpassword") == 0) {
        oauthJwtCertPassword = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcertsubject") == 0) {
        oauthJwtCertSubject = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtcerttype") == 0) {
        oauthJwtCertType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtencryption") == 0) {
        oauthJwtEncryption = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtencryptionkey") == 0) {
        oauthJwtEncryptionKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtheaders") == 0) {
        oauthJwtHeaders = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtissuer") == 0) {
        oauthJwtIssuer = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthjwtsubject") == 0) {
        oauthJwtSubject = System.Convert.ToString(value);
        return true;
      }
      // oauthjwtvaliditytime is converted with ToInt32, so the string "3600" becomes the int 3600,
      // whereas temporarytokenduration below keeps the same input as text.
      if (TextComparer.Compare(name, "oauthjwtvaliditytime") == 0) {
        oauthJwtValidityTime = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthparams") == 0) {
        oauthParams = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthpasswordgrantmode") == 0) {
        oauthPasswordGrantMode = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthrefreshtokenurl") == 0) {
        oauthRefreshTokenUrl = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oauthrequesttokenurl") == 0) {
        oauthRequestTokenUrl = System.Convert.ToString(value);
        return true;
      }
      // oauthversion is text. Passing the double 2.0 stores "2", since Convert.ToString formats
      // that double without a decimal part, while passing the string "2.0" stores "2.0".
      if (TextComparer.Compare(name, "oauthversion") == 0) {
        oauthVersion = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "oraclenamespace") == 0) {
        oracleNamespace = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "other") == 0) {
        other = System.Convert.ToString(value);
        return true;
      }
      // pagesize is converted with ToInt32. Zero or a negative number is stored as given, with no
      // range check in this method.
      if (TextComparer.Compare(name, "pagesize") == 0) {
        pageSize = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "password") == 0) {
        password = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "projectid") == 0) {
        projectId = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyauthscheme") == 0) {
        proxyAuthScheme = System.Convert.ToString(value);
        return true;
      }
      // proxyautodetect is converted with ToBoolean, so the string "TRUE" stores true.
      if (TextComparer.Compare(name, "proxyautodetect") == 0) {
        proxyAutoDetect = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyexceptions") == 0) {
        proxyExceptions = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxypassword") == 0) {
        proxyPassword = System.Convert.ToString(value);
        return true;
      }
      // proxyport is converted with ToInt32, so "80" and 80 both store 80.
      if (TextComparer.Compare(name, "proxyport") == 0) {
        proxyPort = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyserver") == 0) {
        proxyServer = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyssltype") == 0) {
        proxySslType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "proxyuser") == 0) {
        proxyUser = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "pseudocolumns") == 0) {
        pseudoColumns = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "qualifycolumns") == 0) {
        qualifyColumns = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "region") == 0) {
        region = System.Convert.ToString(value);
        return true;
      }
      // rowscandepth stays text, so TrySetSetting("rowscandepth", 50) stores "50".
      if (TextComparer.Compare(name, "rowscandepth") == 0) {
        rowScanDepth = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "scope") == 0) {
        this.scope = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "secretkey") == 0) {
        secretKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "serversideencryption") == 0) {
        serverSideEncryption = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sharepointedition") == 0) {
        this.sharePointEdition = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "simpleuploadlimit") == 0) {
        simpleUploadLimit = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "ssecontext") == 0) {
        this.sseContext = System.Convert.ToString(value);
        return true;
      }
      // The name keeps the digit 3, and the value goes through ToBoolean like the other flags.
      if (TextComparer.Compare(name, "sseenables3bucketkeys") == 0) {
        sseEnableS3BucketKeys = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "ssekey") == 0) {
        sseKey = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sshauthmode") == 0) {
        this.sshAuthMode = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcert") == 0) {
        sshClientCert = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcertpassword") == 0) {
        this.sshClientCertPassword = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcertsubject") == 0) {
        sshClientCertSubject = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sshclientcerttype") == 0) {
        sshClientCertType = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sshpassword") == 0) {
        this.sshPassword = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sshuser") == 0) {
        this.sshUser = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcert") == 0) {
        sslClientCert = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertpassword") == 0) {
        sslClientCertPassword = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcertsubject") == 0) {
        this.sslClientCertSubject = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslclientcerttype") == 0) {
        sslClientCertType = System.Convert.ToString(value);
        return true;
      }
      // sslmode is stored as text, so any string replaces "AUTOMATIC" without a check against
      // known modes.
      if (TextComparer.Compare(name, "sslmode") == 0) {
        this.sslMode = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "sslservercert") == 0) {
        sslServerCert = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "ssoexchangeurl") == 0) {
        ssoExchangeUrl = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "ssologinurl") == 0) {
        this.ssoLoginUrl = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "ssoproperties") == 0) {
        this.ssoProperties = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "storagebaseurl") == 0) {
        storageBaseUrl = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "tables") == 0) {
        this.tables = System.Convert.ToString(value);
        return true;
      }
      // temporarytokenduration stays text, so 3600 and "3600" both store "3600".
      if (TextComparer.Compare(name, "temporarytokenduration") == 0) {
        temporaryTokenDuration = System.Convert.ToString(value);
        return true;
      }
      // timeout is converted with ToInt32. A value of 30.5 lies halfway, so it is rounded to the
      // even neighbour, 30, while 31.5 becomes 32.
      if (TextComparer.Compare(name, "timeout") == 0) {
        timeout = System.Convert.ToInt32(value);
        return true;
      }
      if (TextComparer.Compare(name, "typedetectionscheme") == 0) {
        typeDetectionScheme = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "uri") == 0) {
        uri = System.Convert.ToString(value);
        return true;
      }
      // uriseparator is stored as text. A char such as ';' becomes the one-character string ";",
      // and an empty string is stored as it is.
      if (TextComparer.Compare(name, "uriseparator") == 0) {
        uriSeparator = System.Convert.ToString(value);
        return true;
      }
      // uselakeformation is converted with ToBoolean. The int 0 stores false and the int 1 stores
      // true, but "1" as a string throws a FormatException.
      if (TextComparer.Compare(name, "uselakeformation") == 0) {
        useLakeFormation = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "user") == 0) {
        user = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "userdefinedviews") == 0) {
        userDefinedViews = System.Convert.ToString(value);
        return true;
      }
      // usevirtualhosting takes a bool the same way. A false stored here is written as "False" by
      // AddMissingDefaults when that key is absent.
      if (TextComparer.Compare(name, "usevirtualhosting") == 0) {
        useVirtualHosting = System.Convert.ToBoolean(value);
        return true;
      }
      if (TextComparer.Compare(name, "views") == 0) {
        views = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "xmlformat") == 0) {
        xmlFormat = System.Convert.ToString(value);
        return true;
      }
      if (TextComparer.Compare(name, "xpath") == 0) {
        xPath = System.Convert.ToString(value);
        return true;
      }

      // No name matched, and the value was never converted, so an unconvertible value paired with
      // an unknown name returns false without throwing.
      return false;
    }

    /// <summary>
    /// Maps either spelling of a setting name, compact ("AWSRoleARN") or spaced ("AWS Role ARN"),
    /// to the spaced display name that GetSettingNames lists and ClearSetting compares against. It
    /// returns an empty string for anything it does not recognise. It tests the same kind of pairs
    /// as IsKnownSetting, in the same order, and the first pair with a comparison returning 0
    /// decides the result. Every return is a string literal, so the method never returns null, and
    /// callers should test the result for emptiness instead.
    /// </summary>
    public string GetCanonicalName(string name) {
      // Example: GetCanonicalName("AccessKey") returns "Access Key", and passing "Access Key"
      // returns the same text.
      if (TextComparer.Compare(name, "AccessKey") == 0 || TextComparer.Compare(name, "Access Key") == 0) {
        return "Access Key";
      }
      if (TextComparer.Compare(name, "ApiKey") == 0 || TextComparer.Compare(name, "Api Key") == 0) {
        return "Api Key";
      }
      if (TextComparer.Compare(name, "AuthKey") == 0 || TextComparer.Compare(name, "Auth Key") == 0) {
        return "Auth Key";
      }
      if (TextComparer.Compare(name, "AuthorizationHeaderPrefix") == 0 || TextComparer.Compare(name, "Authorization Header Prefix") == 0) {
        return "Authorization Header Prefix";
      }
      if (TextComparer.Compare(name, "AuthScheme") == 0 || TextComparer.Compare(name, "Auth Scheme") == 0) {
        return "Auth Scheme";
      }
      if (TextComparer.Compare(name, "AuthToken") == 0 || TextComparer.Compare(name, "Auth Token") == 0) {
        return "Auth Token";
      }
      // The compact "AWSAccessKey" maps to "AWS Access Key", adding spaces but keeping AWS in
      // capitals.
      if (TextComparer.Compare(name, "AWSAccessKey") == 0 || TextComparer.Compare(name, "AWS Access Key") == 0) {
        return "AWS Access Key";
      }
      if (TextComparer.Compare(name, "AWSCredentialsFile") == 0 || TextComparer.Compare(name, "AWS Credentials File") == 0) {
        return "AWS Credentials File";
      }
      // Both "AWSCredentialsFileProfile" and "AWS Credentials File Profile" map to the spaced
      // form, which keeps the word File although the field is awsCredentialsProfile.
      if (TextComparer.Compare(name, "AWSCredentialsFileProfile") == 0 || TextComparer.Compare(name, "AWS Credentials File Profile") == 0) {
        return "AWS Credentials File Profile";
      }
      if (TextComparer.Compare(name, "AWSExternalId") == 0 || TextComparer.Compare(name, "AWS External Id") == 0) {
        return "AWS External Id";
      }
      if (TextComparer.Compare(name, "AWSPrincipalARN") == 0 || TextComparer.Compare(name, "AWS Principal ARN") == 0) {
        return "AWS Principal ARN";
      }
      if (TextComparer.Compare(name, "AWSRegion") == 0 || TextComparer.Compare(name, "AWS Region") == 0) {
        return "AWS Region";
      }
      if (TextComparer.Compare(name, "AWSRoleARN") == 0 || TextComparer.Compare(name, "AWS Role ARN") == 0) {
        return "AWS Role ARN";
      }
      if (TextComparer.Compare(name, "AWSSecretKey") == 0 || TextComparer.Compare(name, "AWS Secret Key") == 0) {
        return "AWS Secret Key";
      }
      if (TextComparer.Compare(name, "AWSSessionToken") == 0 || TextComparer.Compare(name, "AWS Session Token") == 0) {
        return "AWS Session Token";
      }
      if (TextComparer.Compare(name, "AWSWebIdentityToken") == 0 || TextComparer.Compare(name, "AWS Web Identity Token") == 0) {
        return "AWS Web Identity Token";
      }
      if (TextComparer.Compare(name, "AzureAccessKey") == 0 || TextComparer.Compare(name, "Azure Access Key") == 0) {
        return "Azure Access Key";
      }
      if (TextComparer.Compare(name, "AzureEnvironment") == 0 || TextComparer.Compare(name, "Azure Environment") == 0) {
        return "Azure Environment";
      }
      if (TextComparer.Compare(name, "AzureSharedAccessSignature") == 0 || TextComparer.Compare(name, "Azure Shared Access Signature") == 0) {
        return "Azure Shared Access Signature";
      }
      if (TextComparer.Compare(name, "AzureStorageAccount") == 0 || TextComparer.Compare(name, "Azure Storage Account") == 0) {
        return "Azure Storage Account";
      }
      if (TextComparer.Compare(name, "AzureTenant") == 0 || TextComparer.Compare(name, "Azure Tenant") == 0) {
        return "Azure Tenant";
      }
      if (TextComparer.Compare(name, "BackwardsCompatibilityMode") == 0 || TextComparer.Compare(name, "Backwards Compatibility Mode") == 0) {
        return "Backwards Compatibility Mode";
      }
      if (TextComparer.Compare(name, "BrowsableSchemas") == 0 || TextComparer.Compare(name, "Browsable Schemas") == 0) {
        return "Browsable Schemas";
      }
      if (TextComparer.Compare(name, "Charset") == 0 || TextComparer.Compare(name, "Charset") == 0) {
        return "Charset";
      }
      if (TextComparer.Compare(name, "ClientCulture") == 0 || TextComparer.Compare(name, "Client Culture") == 0) {
        return "Client Culture";
      }
      if (TextComparer.Compare(name, "Culture") == 0 || TextComparer.Compare(name, "Culture") == 0) {
        return "Culture";
      }
      if (TextComparer.Compare(name, "CustomHeaders") == 0 || TextComparer.Compare(name, "Custom Headers") == 0) {
        return "Custom Headers";
      }
      if (TextComparer.Compare(name, "CustomUrlParams") == 0 || TextComparer.Compare(name, "Custom Url Params") == 0) {
        return "Custom Url Params";
      }
      if (TextComparer.Compare(name, "DataModel") == 0 || TextComparer.Compare(name, "Data Model") == 0) {
        return "Data Model";
      }
      if (TextComparer.Compare(name, "DataSource") == 0 || TextComparer.Compare(name, "Data Source") == 0) {
        return "Data Source";
      }
      if (TextComparer.Compare(name, "DirectoryRetrievalDepth") == 0 || TextComparer.Compare(name, "Directory Retrieval Depth") == 0) {
        return "Directory Retrieval Depth";
      }
      if (TextComparer.Compare(name, "ExcludeFiles") == 0 || TextComparer.Compare(name, "Exclude Files") == 0) {
        return "Exclude Files";
      }
      if (TextComparer.Compare(name, "FirewallPassword") == 0 || TextComparer.Compare(name, "Firewall Password") == 0) {
        return "Firewall Password";
      }
      if (TextComparer.Compare(name, "FirewallPort") == 0 || TextComparer.Compare(name, "Firewall Port") == 0) {
        return "Firewall Port";
      }
      if (TextComparer.Compare(name, "FirewallServer") == 0 || TextComparer.Compare(name, "Firewall Server") == 0) {
        return "Firewall Server";
      }
      if (TextComparer.Compare(name, "FirewallType") == 0 || TextComparer.Compare(name, "Firewall Type") == 0) {
        return "Firewall Type";
      }
      if (TextComparer.Compare(name, "FirewallUser") == 0 || TextComparer.Compare(name, "Firewall User") == 0) {
        return "Firewall User";
      }
      if (TextComparer.Compare(name, "FlattenArrays") == 0 || TextComparer.Compare(name, "Flatten Arrays") == 0) {
        return "Flatten Arrays";
      }
      if (TextComparer.Compare(name, "FlattenObjects") == 0 || TextComparer.Compare(name, "Flatten Objects") == 0) {
        return "Flatten Objects";
      }
      // FMT maps to itself, since it has no spaced form.
      if (TextComparer.Compare(name, "FMT") == 0 || TextComparer.Compare(name, "FMT") == 0) {
        return "FMT";
      }
      if (TextComparer.Compare(name, "FolderId") == 0 || TextComparer.Compare(name, "Folder Id") == 0) {
        return "Folder Id";
      }
      if (TextComparer.Compare(name, "Format") == 0 || TextComparer.Compare(name, "Format") == 0) {
        return "Format";
      }
      if (TextComparer.Compare(name, "GenerateSchemaFiles") == 0 || TextComparer.Compare(name, "Generate Schema Files") == 0) {
        return "Generate Schema Files";
      }
      if (TextComparer.Compare(name, "IncludeColumnHeaders") == 0 || TextComparer.Compare(name, "Include Column Headers") == 0) {
        return "Include Column Headers";
      }
      if (TextComparer.Compare(name, "IncludeDropboxTeamResources") == 0 || TextComparer.Compare(name, "Include Dropbox Team Resources") == 0) {
        return "Include Dropbox Team Resources";
      }
      if (TextComparer.Compare(name, "IncludeFiles") == 0 || TextComparer.Compare(name, "Include Files") == 0) {
        return "Include Files";
      }
      if (TextComparer.Compare(name, "IncludeItemsFromAllDrives") == 0 || TextComparer.Compare(name, "Include Items From All Drives") == 0) {
        return "Include Items From All Drives";
      }
      // "JSONFormat" maps to "JSON Format", with JSON kept in capitals.
      if (TextComparer.Compare(name, "JSONFormat") == 0 || TextComparer.Compare(name, "JSON Format") == 0) {
        return "JSON Format";
      }
      if (TextComparer.Compare(name, "KerberosKDC") == 0 || TextComparer.Compare(name, "Kerberos KDC") == 0) {
        return "Kerberos KDC";
      }
      if (TextComparer.Compare(name, "KerberosKeytabFile") == 0 || TextComparer.Compare(name, "Kerberos Keytab File") == 0) {
        return "Kerberos Keytab File";
      }
      if (TextComparer.Compare(name, "KerberosRealm") == 0 || TextComparer.Compare(name, "Kerberos Realm") == 0) {
        return "Kerberos Realm";
      }
      if (TextComparer.Compare(name, "KerberosServiceKDC") == 0 || TextComparer.Compare(name, "Kerberos Service KDC") == 0) {
        return "Kerberos Service KDC";
      }
      if (TextComparer.Compare(name, "KerberosServiceRealm") == 0 || TextComparer.Compare(name, "Kerberos Service Realm") == 0) {
        return "Kerberos Service Realm";
      }
      if (TextComparer.Compare(name, "KerberosSPN") == 0 || TextComparer.Compare(name, "Kerberos SPN") == 0) {
        return "Kerberos SPN";
      }
      if (TextComparer.Compare(name, "KerberosTicketCache") == 0 || TextComparer.Compare(name, "Kerberos Ticket Cache") == 0) {
        return "Kerberos Ticket Cache";
      }
      if (TextComparer.Compare(name, "Location") == 0 || TextComparer.Compare(name, "Location") == 0) {
        return "Location";
      }
      if (TextComparer.Compare(name, "LogModules") == 0 || TextComparer.Compare(name, "Log Modules") == 0) {
        return "Log Modules";
      }
      if (TextComparer.Compare(name, "MaxRows") == 0 || TextComparer.Compare(name, "Max Rows") == 0) {
        return "Max Rows";
      }
      if (TextComparer.Compare(name, "MetadataDiscoveryURI") == 0 || TextComparer.Compare(name, "Metadata Discovery URI") == 0) {
        return "Metadata Discovery URI";
      }
      if (TextComparer.Compare(name, "MFASerialNumber") == 0 || TextComparer.Compare(name, "MFA Serial Number") == 0) {
        return "MFA Serial Number";
      }
      if (TextComparer.Compare(name, "MFAToken") == 0 || TextComparer.Compare(name, "MFA Token") == 0) {
        return "MFA Token";
      }
      // The OAuth URL names map to spaced forms that keep URL in capitals, such as "OAuth Access
      // Token URL".
      if (TextComparer.Compare(name, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        return "OAuth Access Token URL";
      }
      if (TextComparer.Compare(name, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        return "OAuth Authorization URL";
      }
      if (TextComparer.Compare(name, "OAuthClientId") == 0 || TextComparer.Compare(name, "OAuth Client Id") == 0) {
        return "OAuth Client Id";
      }
      if (TextComparer.Compare(name, "OAuthClientSecret") == 0 || TextComparer.Compare(name, "OAuth Client Secret") == 0) {
        return "OAuth Client Secret";
      }
      if (TextComparer.Compare(name, "OAuthGrantType") == 0 || TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        return "OAuth Grant Type";
      }
      if (TextComparer.Compare(name, "OAuthIncludeCallbackURL") == 0 || TextComparer.Compare(name, "OAuth Include Callback URL") == 0) {
        return "OAuth Include Callback URL";
      }
      if (TextComparer.Compare(name, "OAuthJWTAudience") == 0 || TextComparer.Compare(name, "OAuth JWT Audience") == 0) {
        return "OAuth JWT Audience";
      }
      if (TextComparer.Compare(name, "OAuthJWTCert") == 0 || TextComparer.Compare(name, "OAuth JWT Cert") == 0) {
        return "OAuth JWT Cert";
      }
      if (TextComparer.Compare(name, "OAuthJWTCertPassword") == 0 || TextComparer.Compare(name, "OAuth JWT Cert Password") == 0) {
        return "OAuth JWT Cert Password";
      }
      if (TextComparer.Compare(name, "OAuthJWTCertSubject") == 0 || TextComparer.Compare(name, "OAuth JWT Cert Subject") == 0) {
        return "OAuth JWT Cert Subject";
      }
      if (TextComparer.Compare(name, "OAuthJWTCertType") == 0 || TextComparer.Compare(name, "OAuth JWT Cert Type") == 0) {
        return "OAuth JWT Cert Type";
      }
      if (TextComparer.Compare(name, "OAuthJWTEncryption") == 0 || TextComparer.Compare(name, "OAuth JWT Encryption") == 0) {
        return "OAuth JWT Encryption";
      }
      if (TextComparer.Compare(name, "OAuthJWTEncryptionKey") == 0 || TextComparer.Compare(name, "OAuth JWT Encryption Key") == 0) {
        return "OAuth JWT Encryption Key";
      }
      if (TextComparer.Compare(name, "OAuthJWTHeaders") == 0 || TextComparer.Compare(name, "OAuth JWT Headers") == 0) {
        return "OAuth JWT Headers";
      }
      if (TextComparer.Compare(name, "OAuthJWTIssuer") == 0 || TextComparer.Compare(name, "OAuth JWT Issuer") == 0) {
        return "OAuth JWT Issuer";
      }
      if (TextComparer.Compare(name, "OAuthJWTSubject") == 0 || TextComparer.Compare(name, "OAuth JWT Subject") == 0) {
        return "OAuth JWT Subject";
      }
      if (TextComparer.Compare(name, "OAuthJWTValidityTime") == 0 || TextComparer.Compare(name, "OAuth JWT Validity Time") == 0) {
        return "OAuth JWT Validity Time";
      }
      if (TextComparer.Compare(name, "OAuthParams") == 0 || TextComparer.Compare(name, "OAuth Params") == 0) {
        return "OAuth Params";
      }
      if (TextComparer.Compare(name, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        return "OAuth Password Grant Mode";
      }
      if (TextComparer.Compare(name, "OAuthRefreshTokenURL") == 0 || TextComparer.Compare(name, "OAuth Refresh Token URL") == 0) {
        return "OAuth Refresh Token URL";
      }
      if (TextComparer.Compare(name, "OAuthRequestTokenURL") == 0 || TextComparer.Compare(name, "OAuth Request Token URL") == 0) {
        return "OAuth Request Token URL";
      }
      if (TextComparer.Compare(name, "OAuthVersion") == 0 || TextComparer.Compare(name, "OAuth Version") == 0) {
        return "OAuth Version";
      }
      if (TextComparer.Compare(name, "OracleNamespace") == 0 || TextComparer.Compare(name, "Oracle Namespace") == 0) {
        return "Oracle Namespace";
      }
      if (TextComparer.Compare(name, "Other") == 0 || TextComparer.Compare(name, "Other") == 0) {
        return "Other";
      }
      // Pagesize maps to itself and keeps the lower-case s.
      if (TextComparer.Compare(name, "Pagesize") == 0 || TextComparer.Compare(name, "Pagesize") == 0) {
        return "Pagesize";
      }
      if (TextComparer.Compare(name, "Password") == 0 || TextComparer.Compare(name, "Password") == 0) {
        return "Password";
      }
      if (TextComparer.Compare(name, "ProjectId") == 0 || TextComparer.Compare(name, "Project Id") == 0) {
        return "Project Id";
      }
      if (TextComparer.Compare(name, "ProxyAuthScheme") == 0 || TextComparer.Compare(name, "Proxy Auth Scheme") == 0) {
        return "Proxy Auth Scheme";
      }
      if (TextComparer.Compare(name, "ProxyAutoDetect") == 0 || TextComparer.Compare(name, "Proxy Auto Detect") == 0) {
        return "Proxy Auto Detect";
      }
      if (TextComparer.Compare(name, "ProxyExceptions") == 0 || TextComparer.Compare(name, "Proxy Exceptions") == 0) {
        return "Proxy Exceptions";
      }
      if (TextComparer.Compare(name, "ProxyPassword") == 0 || TextComparer.Compare(name, "Proxy Password") == 0) {
        return "Proxy Password";
      }
      if (TextComparer.Compare(name, "ProxyPort") == 0 || TextComparer.Compare(name, "Proxy Port") == 0) {
        return "Proxy Port";
      }
      if (TextComparer.Compare(name, "ProxyServer") == 0 || TextComparer.Compare(name, "Proxy Server") == 0) {
        return "Proxy Server";
      }
      if (TextComparer.Compare(name, "ProxySSLType") == 0 || TextComparer.Compare(name, "Proxy SSL Type") == 0) {
        return "Proxy SSL Type";
      }
      if (TextComparer.Compare(name, "ProxyUser") == 0 || TextComparer.Compare(name, "Proxy User") == 0) {
        return "Proxy User";
      }
      if (TextComparer.Compare(name, "PseudoColumns") == 0 || TextComparer.Compare(name, "Pseudo Columns") == 0) {
        return "Pseudo Columns";
      }
      if (TextComparer.Compare(name, "QualifyColumns") == 0 || TextComparer.Compare(name, "Qualify Columns") == 0) {
        return "Qualify Columns";
      }
      if (TextComparer.Compare(name, "Region") == 0 || TextComparer.Compare(name, "Region") == 0) {
        return "Region";
      }
      if (TextComparer.Compare(name, "RowScanDepth") == 0 || TextComparer.Compare(name, "Row Scan Depth") == 0) {
        return "Row Scan Depth";
      }
      if (TextComparer.Compare(name, "Scope") == 0 || TextComparer.Compare(name, "Scope") == 0) {
        return "Scope";
      }
      if (TextComparer.Compare(name, "SecretKey") == 0 || TextComparer.Compare(name, "Secret Key") == 0) {
        return "Secret Key";
      }
      if (TextComparer.Compare(name, "ServerSideEncryption") == 0 || TextComparer.Compare(name, "Server Side Encryption") == 0) {
        return "Server Side Encryption";
      }
      // "SharePointEdition" maps to "Share Point Edition", which splits SharePoint into two words.
      if (TextComparer.Compare(name, "SharePointEdition") == 0 || TextComparer.Compare(name, "Share Point Edition") == 0) {
        return "Share Point Edition";
      }
      if (TextComparer.Compare(name, "SimpleUploadLimit") == 0 || TextComparer.Compare(name, "Simple Upload Limit") == 0) {
        return "Simple Upload Limit";
      }
      if (TextComparer.Compare(name, "SSEContext") == 0 || TextComparer.Compare(name, "SSE Context") == 0) {
        return "SSE Context";
      }
      if (TextComparer.Compare(name, "SSEEnableS3BucketKeys") == 0 || TextComparer.Compare(name, "SSE Enable S3 Bucket Keys") == 0) {
        return "SSE Enable S3 Bucket Keys";
      }
      if (TextComparer.Compare(name, "SSEKey") == 0 || TextComparer.Compare(name, "SSE Key") == 0) {
        return "SSE Key";
      }
      // The SSH names map to spaced forms that keep SSH in capitals, such as "SSH Auth Mode".
      if (TextComparer.Compare(name, "SSHAuthMode") == 0 || TextComparer.Compare(name, "SSH Auth Mode") == 0) {
        return "SSH Auth Mode";
      }
      if (TextComparer.Compare(name, "SSHClientCert") == 0 || TextComparer.Compare(name, "SSH Client Cert") == 0) {
        return "SSH Client Cert";
      }
      if (TextComparer.Compare(name, "SSHClientCertPassword") == 0 || TextComparer.Compare(name, "SSH Client Cert Password") == 0) {
        return "SSH Client Cert Password";
      }
      if (TextComparer.Compare(name, "SSHClientCertSubject") == 0 || TextComparer.Compare(name, "SSH Client Cert Subject") == 0) {
        return "SSH Client Cert Subject";
      }
      if (TextComparer.Compare(name, "SSHClientCertType") == 0 || TextComparer.Compare(name, "SSH Client Cert Type") == 0) {
        return "SSH Client Cert Type";
      }
      if (TextComparer.Compare(name, "SSHPassword") == 0 || TextComparer.Compare(name, "SSH Password") == 0) {
        return "SSH Password";
      }
      if (TextComparer.Compare(name, "SSHUser") == 0 || TextComparer.Compare(name, "SSH User") == 0) {
        return "SSH User";
      }
      if (TextComparer.Compare(name, "SSLClientCert") == 0 || TextComparer.Compare(name, "SSL Client Cert") == 0) {
        return "SSL Client Cert";
      }
      if (TextComparer.Compare(name, "SSLClientCertPassword") == 0 || TextComparer.Compare(name, "SSL Client Cert Password") == 0) {
        return "SSL Client Cert Password";
      }
      if (TextComparer.Compare(name, "SSLClientCertSubject") == 0 || TextComparer.Compare(name, "SSL Client Cert Subject") == 0) {
        return "SSL Client Cert Subject";
      }
      if (TextComparer.Compare(name, "SSLClientCertType") == 0 || TextComparer.Compare(name, "SSL Client Cert Type") == 0) {
        return "SSL Client Cert Type";
      }
      if (TextComparer.Compare(name, "SSLMode") == 0 || TextComparer.Compare(name, "SSL Mode") == 0) {
        return "SSL Mode";
      }
      if (TextComparer.Compare(name, "SSLServerCert") == 0 || TextComparer.Compare(name, "SSL Server Cert") == 0) {
        return "SSL Server Cert";
      }
      // "SSO Exchange Url" keeps Url in mixed case in the returned name, while the login setting
      // returns "SSO Login URL".
      if (TextComparer.Compare(name, "SSOExchangeUrl") == 0 || TextComparer.Compare(name, "SSO Exchange Url") == 0) {
        return "SSO Exchange Url";
      }
      if (TextComparer.Compare(name, "SSOLoginURL") == 0 || TextComparer.Compare(name, "SSO Login URL") == 0) {
        return "SSO Login URL";
      }
      if (TextComparer.Compare(name, "SSOProperties") == 0 || TextComparer.Compare(name, "SSO Properties") == 0) {
        return "SSO Properties";
      }
      if (TextComparer.Compare(name, "StorageBaseURL") == 0 || TextComparer.Compare(name, "Storage Base URL") == 0) {
        return "Storage Base URL";
      }
      if (TextComparer.Compare(name, "Tables") == 0 || TextComparer.Compare(name, "Tables") == 0) {
        return "Tables";
      }
      if (TextComparer.Compare(name, "TemporaryTokenDuration") == 0 || TextComparer.Compare(name, "Temporary Token Duration") == 0) {
        return "Temporary Token Duration";
      }
      if (TextComparer.Compare(name, "Timeout") == 0 || TextComparer.Compare(name, "Timeout") == 0) {
        return "Timeout";
      }
      if (TextComparer.Compare(name, "TypeDetectionScheme") == 0 || TextComparer.Compare(name, "Type Detection Scheme") == 0) {
        return "Type Detection Scheme";
      }
      if (TextComparer.Compare(name, "URI") == 0 || TextComparer.Compare(name, "URI") == 0) {
        return "URI";
      }
      // "URISeparator" maps to "URI Separator".
      if (TextComparer.Compare(name, "URISeparator") == 0 || TextComparer.Compare(name, "URI Separator") == 0) {
        return "URI Separator";
      }
      if (TextComparer.Compare(name, "UseLakeFormation") == 0 || TextComparer.Compare(name, "Use Lake Formation") == 0) {
        return "Use Lake Formation";
      }
      if (TextComparer.Compare(name, "User") == 0 || TextComparer.Compare(name, "User") == 0) {
        return "User";
      }
      if (TextComparer.Compare(name, "UserDefinedViews") == 0 || TextComparer.Compare(name, "User Defined Views") == 0) {
        return "User Defined Views";
      }
      if (TextComparer.Compare(name, "UseVirtualHosting") == 0 || TextComparer.Compare(name, "Use Virtual Hosting") == 0) {
        return "Use Virtual Hosting";
      }
      if (TextComparer.Compare(name, "Views") == 0 || TextComparer.Compare(name, "Views") == 0) {
        return "Views";
      }
      if (TextComparer.Compare(name, "XMLFormat") == 0 || TextComparer.Compare(name, "XML Format") == 0) {
        return "XML Format";
      }
      if (TextComparer.Compare(name, "XPath") == 0 || TextComparer.Compare(name, "XPath") == 0) {
        return "XPath";
      }
      // An empty string signals an unknown name, so callers should check for it before using the
      // result as a setting name.
      return "";
    }

    /// <summary>
    /// Fills a HeaderCollection with the current value of each setting whose key it lacks, and
    /// leaves keys it already holds untouched. For each setting, the presence test passes the
    /// compact name through StringUtil2.NormalizeKey, while the insertion passes it through
    /// StringUtil2.FormatKey. Whether a key put here is found on a later call therefore depends on
    /// how those helpers and HeaderCollection relate the two forms. The values are this object's
    /// fields at call time, not the literals of ResetDefaults, so a value changed through
    /// TrySetSetting is what gets added. Every value is passed as text.
    /// </summary>
    public void AddMissingDefaults(HeaderCollection settings) {
      // Example: if settings already holds AccessKey, this block is skipped and that value stays.
      // Otherwise the current accessKey text, "" after ResetDefaults, is put under the formatted
      // key.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AccessKey"))) {
        // ToString on a string field returns that same string, and a null field would throw a
        // NullReferenceException here. ResetDefaults leaves no setting null, and Convert.ToString
        // turns a null input into an empty string.
        settings.Put(StringUtil2.FormatKey("AccessKey"), accessKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ApiKey"))) {
        settings.Put(StringUtil2.FormatKey("ApiKey"), apiKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AuthKey"))) {
        settings.Put(StringUtil2.FormatKey("AuthKey"), authKey.ToString());
      }
      // The key is "AuthorizationHeaderPrefix", while the value comes from the shorter-named field
      // authHeaderPrefix.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AuthorizationHeaderPrefix"))) {
        settings.Put(StringUtil2.FormatKey("AuthorizationHeaderPrefix"), authHeaderPrefix.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AuthScheme"))) {
        settings.Put(StringUtil2.FormatKey("AuthScheme"), this.authScheme.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AuthToken"))) {
        settings.Put(StringUtil2.FormatKey("AuthToken"), authToken.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSAccessKey"))) {
        settings.Put(StringUtil2.FormatKey("AWSAccessKey"), awsAccessKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSCredentialsFile"))) {
        settings.Put(StringUtil2.FormatKey("AWSCredentialsFile"), awsCredentialsFile.ToString());
      }
      // The key used is "AWSCredentialsFileProfile", while the value comes from
      // awsCredentialsProfile, "default" after ResetDefaults.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSCredentialsFileProfile"))) {
        settings.Put(StringUtil2.FormatKey("AWSCredentialsFileProfile"), this.awsCredentialsProfile.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSExternalId"))) {
        settings.Put(StringUtil2.FormatKey("AWSExternalId"), awsExternalId.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSPrincipalARN"))) {
        settings.Put(StringUtil2.FormatKey("AWSPrincipalARN"), awsPrincipalArn.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSRegion"))) {
        settings.Put(StringUtil2.FormatKey("AWSRegion"), awsRegion.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSRoleARN"))) {
        settings.Put(StringUtil2.FormatKey("AWSRoleARN"), awsRoleArn.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSSecretKey"))) {
        settings.Put(StringUtil2.FormatKey("AWSSecretKey"), this.awsSecretKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSSessionToken"))) {
        settings.Put(StringUtil2.FormatKey("AWSSessionToken"), this.awsSessionToken.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AWSWebIdentityToken"))) {
        settings.Put(StringUtil2.FormatKey("AWSWebIdentityToken"), awsWebIdentityToken.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AzureAccessKey"))) {
        settings.Put(StringUtil2.FormatKey("AzureAccessKey"), azureAccessKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AzureEnvironment"))) {
        settings.Put(StringUtil2.FormatKey("AzureEnvironment"), this.azureEnvironment.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AzureSharedAccessSignature"))) {
        settings.Put(StringUtil2.FormatKey("AzureSharedAccessSignature"), azureSharedAccessSignature.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AzureStorageAccount"))) {
        settings.Put(StringUtil2.FormatKey("AzureStorageAccount"), azureStorageAccount.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("AzureTenant"))) {
        settings.Put(StringUtil2.FormatKey("AzureTenant"), azureTenant.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("BackwardsCompatibilityMode"))) {
        // bool.ToString gives "False", with a capital F, for the reset value of
        // backwardsCompatibilityMode.
        settings.Put(StringUtil2.FormatKey("BackwardsCompatibilityMode"), backwardsCompatibilityMode.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("BrowsableSchemas"))) {
        settings.Put(StringUtil2.FormatKey("BrowsableSchemas"), browsableSchemas.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Charset"))) {
        settings.Put(StringUtil2.FormatKey("Charset"), charset.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ClientCulture"))) {
        settings.Put(StringUtil2.FormatKey("ClientCulture"), clientCulture.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Culture"))) {
        settings.Put(StringUtil2.FormatKey("Culture"), culture.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("CustomHeaders"))) {
        settings.Put(StringUtil2.FormatKey("CustomHeaders"), customHeaders.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("CustomUrlParams"))) {
        settings.Put(StringUtil2.FormatKey("CustomUrlParams"), customUrlParams.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("DataModel"))) {
        settings.Put(StringUtil2.FormatKey("DataModel"), dataModel.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("DataSource"))) {
        settings.Put(StringUtil2.FormatKey("DataSource"), dataSource.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("DirectoryRetrievalDepth"))) {
        settings.Put(StringUtil2.FormatKey("DirectoryRetrievalDepth"), directoryRetrievalDepth.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ExcludeFiles"))) {
        settings.Put(StringUtil2.FormatKey("ExcludeFiles"), excludeFiles.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FirewallPassword"))) {
        settings.Put(StringUtil2.FormatKey("FirewallPassword"), firewallPassword.ToString());
      }
      // firewallPort is an int, so the value written is its decimal text, "0" after ResetDefaults.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FirewallPort"))) {
        settings.Put(StringUtil2.FormatKey("FirewallPort"), firewallPort.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FirewallServer"))) {
        settings.Put(StringUtil2.FormatKey("FirewallServer"), firewallServer.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FirewallType"))) {
        settings.Put(StringUtil2.FormatKey("FirewallType"), firewallType.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FirewallUser"))) {
        settings.Put(StringUtil2.FormatKey("FirewallUser"), firewallUser.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FlattenArrays"))) {
        settings.Put(StringUtil2.FormatKey("FlattenArrays"), flattenArrays.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FlattenObjects"))) {
        settings.Put(StringUtil2.FormatKey("FlattenObjects"), flattenObjects.ToString());
      }
      // The key is "FMT", and the value comes from fmtMode.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FMT"))) {
        settings.Put(StringUtil2.FormatKey("FMT"), fmtMode.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("FolderId"))) {
        settings.Put(StringUtil2.FormatKey("FolderId"), folderId.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Format"))) {
        settings.Put(StringUtil2.FormatKey("Format"), format.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("GenerateSchemaFiles"))) {
        settings.Put(StringUtil2.FormatKey("GenerateSchemaFiles"), generateSchemaFiles.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("IncludeColumnHeaders"))) {
        settings.Put(StringUtil2.FormatKey("IncludeColumnHeaders"), includeColumnHeaders.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("IncludeDropboxTeamResources"))) {
        settings.Put(StringUtil2.FormatKey("IncludeDropboxTeamResources"), includeDropboxTeamResources.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("IncludeFiles"))) {
        settings.Put(StringUtil2.FormatKey("IncludeFiles"), includeFiles.ToString());
      }
      // The all-drives flag is written as "False" after ResetDefaults, and as "True" once
      // TrySetSetting has stored true.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("IncludeItemsFromAllDrives"))) {
        settings.Put(StringUtil2.FormatKey("IncludeItemsFromAllDrives"), this.includeItemsFromAllDrives.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("JSONFormat"))) {
        settings.Put(StringUtil2.FormatKey("JSONFormat"), jsonFormat.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("KerberosKDC"))) {
        settings.Put(StringUtil2.FormatKey("KerberosKDC"), kerberosKdc.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("KerberosKeytabFile"))) {
        settings.Put(StringUtil2.FormatKey("KerberosKeytabFile"), kerberosKeytabFile.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("KerberosRealm"))) {
        settings.Put(StringUtil2.FormatKey("KerberosRealm"), kerberosRealm.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("KerberosServiceKDC"))) {
        settings.Put(StringUtil2.FormatKey("KerberosServiceKDC"), kerberosServiceKdc.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("KerberosServiceRealm"))) {
        settings.Put(StringUtil2.FormatKey("KerberosServiceRealm"), kerberosServiceRealm.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("KerberosSPN"))) {
        settings.Put(StringUtil2.FormatKey("KerberosSPN"), kerberosSpn.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("KerberosTicketCache"))) {
        settings.Put(StringUtil2.FormatKey("KerberosTicketCache"), kerberosTicketCache.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Location"))) {
        settings.Put(StringUtil2.FormatKey("Location"), location.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("LogModules"))) {
        settings.Put(StringUtil2.FormatKey("LogModules"), logModules.ToString());
      }
      // maxRows is written with int.ToString, giving "-1" after ResetDefaults. int.ToString
      // formats with the current culture's number format, which supplies the negative sign.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("MaxRows"))) {
        settings.Put(StringUtil2.FormatKey("MaxRows"), maxRows.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("MetadataDiscoveryURI"))) {
        settings.Put(StringUtil2.FormatKey("MetadataDiscoveryURI"), metadataDiscoveryUri.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("MFASerialNumber"))) {
        settings.Put(StringUtil2.FormatKey("MFASerialNumber"), mfaSerialNumber.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("MFAToken"))) {
        settings.Put(StringUtil2.FormatKey("MFAToken"), mfaToken.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthAccessTokenURL"))) {
        settings.Put(StringUtil2.FormatKey("OAuthAccessTokenURL"), oauthAccessTokenUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthAuthorizationURL"))) {
        settings.Put(StringUtil2.FormatKey("OAuthAuthorizationURL"), oauthAuthorizationUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthClientId"))) {
        settings.Put(StringUtil2.FormatKey("OAuthClientId"), oauthClientId.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthClientSecret"))) {
        settings.Put(StringUtil2.FormatKey("OAuthClientSecret"), oauthClientSecret.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthGrantType"))) {
        settings.Put(StringUtil2.FormatKey("OAuthGrantType"), oauthGrantType.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthIncludeCallbackURL"))) {
        settings.Put(StringUtil2.FormatKey("OAuthIncludeCallbackURL"), oauthIncludeCallbackUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTAudience"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTAudience"), oauthJwtAudience.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTCert"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTCert"), oauthJwtCert.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTCertPassword"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTCertPassword"), oauthJwtCertPassword.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTCertSubject"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTCertSubject"), oauthJwtCertSubject.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTCertType"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTCertType"), oauthJwtCertType.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTEncryption"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTEncryption"), oauthJwtEncryption.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTEncryptionKey"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTEncryptionKey"), oauthJwtEncryptionKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTHeaders"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTHeaders"), oauthJwtHeaders.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTIssuer"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTIssuer"), oauthJwtIssuer.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTSubject"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTSubject"), oauthJwtSubject.ToString());
      }
      // oauthJwtValidityTime is written as "3600" by default, the same text the string field
      // temporaryTokenDuration carries, although the two fields differ in type.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthJWTValidityTime"))) {
        settings.Put(StringUtil2.FormatKey("OAuthJWTValidityTime"), oauthJwtValidityTime.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthParams"))) {
        settings.Put(StringUtil2.FormatKey("OAuthParams"), oauthParams.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthPasswordGrantMode"))) {
        settings.Put(StringUtil2.FormatKey("OAuthPasswordGrantMode"), oauthPasswordGrantMode.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthRefreshTokenURL"))) {
        settings.Put(StringUtil2.FormatKey("OAuthRefreshTokenURL"), oauthRefreshTokenUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthRequestTokenURL"))) {
        settings.Put(StringUtil2.FormatKey("OAuthRequestTokenURL"), oauthRequestTokenUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OAuthVersion"))) {
        settings.Put(StringUtil2.FormatKey("OAuthVersion"), oauthVersion.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("OracleNamespace"))) {
        settings.Put(StringUtil2.FormatKey("OracleNamespace"), oracleNamespace.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Other"))) {
        settings.Put(StringUtil2.FormatKey("Other"), other.ToString());
      }
      // The key is "Pagesize", and the value comes from pageSize, "1000" after ResetDefaults.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Pagesize"))) {
        settings.Put(StringUtil2.FormatKey("Pagesize"), pageSize.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Password"))) {
        settings.Put(StringUtil2.FormatKey("Password"), password.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProjectId"))) {
        settings.Put(StringUtil2.FormatKey("ProjectId"), projectId.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxyAuthScheme"))) {
        settings.Put(StringUtil2.FormatKey("ProxyAuthScheme"), proxyAuthScheme.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxyAutoDetect"))) {
        settings.Put(StringUtil2.FormatKey("ProxyAutoDetect"), proxyAutoDetect.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxyExceptions"))) {
        settings.Put(StringUtil2.FormatKey("ProxyExceptions"), proxyExceptions.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxyPassword"))) {
        settings.Put(StringUtil2.FormatKey("ProxyPassword"), proxyPassword.ToString());
      }
      // proxyPort becomes "80" by default, and proxyAutoDetect above becomes "True".
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxyPort"))) {
        settings.Put(StringUtil2.FormatKey("ProxyPort"), proxyPort.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxyServer"))) {
        settings.Put(StringUtil2.FormatKey("ProxyServer"), proxyServer.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxySSLType"))) {
        settings.Put(StringUtil2.FormatKey("ProxySSLType"), proxySslType.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ProxyUser"))) {
        settings.Put(StringUtil2.FormatKey("ProxyUser"), proxyUser.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("PseudoColumns"))) {
        settings.Put(StringUtil2.FormatKey("PseudoColumns"), pseudoColumns.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("QualifyColumns"))) {
        settings.Put(StringUtil2.FormatKey("QualifyColumns"), qualifyColumns.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Region"))) {
        settings.Put(StringUtil2.FormatKey("Region"), region.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("RowScanDepth"))) {
        settings.Put(StringUtil2.FormatKey("RowScanDepth"), rowScanDepth.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Scope"))) {
        settings.Put(StringUtil2.FormatKey("Scope"), this.scope.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SecretKey"))) {
        settings.Put(StringUtil2.FormatKey("SecretKey"), secretKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("ServerSideEncryption"))) {
        settings.Put(StringUtil2.FormatKey("ServerSideEncryption"), serverSideEncryption.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SharePointEdition"))) {
        settings.Put(StringUtil2.FormatKey("SharePointEdition"), this.sharePointEdition.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SimpleUploadLimit"))) {
        settings.Put(StringUtil2.FormatKey("SimpleUploadLimit"), simpleUploadLimit.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSEContext"))) {
        settings.Put(StringUtil2.FormatKey("SSEContext"), this.sseContext.ToString());
      }
      // The S3 bucket keys flag is written as "False" after ResetDefaults, under a key that keeps
      // the digit 3.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSEEnableS3BucketKeys"))) {
        settings.Put(StringUtil2.FormatKey("SSEEnableS3BucketKeys"), sseEnableS3BucketKeys.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSEKey"))) {
        settings.Put(StringUtil2.FormatKey("SSEKey"), sseKey.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSHAuthMode"))) {
        settings.Put(StringUtil2.FormatKey("SSHAuthMode"), this.sshAuthMode.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSHClientCert"))) {
        settings.Put(StringUtil2.FormatKey("SSHClientCert"), sshClientCert.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSHClientCertPassword"))) {
        settings.Put(StringUtil2.FormatKey("SSHClientCertPassword"), this.sshClientCertPassword.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSHClientCertSubject"))) {
        settings.Put(StringUtil2.FormatKey("SSHClientCertSubject"), sshClientCertSubject.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSHClientCertType"))) {
        settings.Put(StringUtil2.FormatKey("SSHClientCertType"), sshClientCertType.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSHPassword"))) {
        settings.Put(StringUtil2.FormatKey("SSHPassword"), this.sshPassword.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSHUser"))) {
        settings.Put(StringUtil2.FormatKey("SSHUser"), this.sshUser.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSLClientCert"))) {
        settings.Put(StringUtil2.FormatKey("SSLClientCert"), sslClientCert.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSLClientCertPassword"))) {
        settings.Put(StringUtil2.FormatKey("SSLClientCertPassword"), sslClientCertPassword.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSLClientCertSubject"))) {
        settings.Put(StringUtil2.FormatKey("SSLClientCertSubject"), this.sslClientCertSubject.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSLClientCertType"))) {
        settings.Put(StringUtil2.FormatKey("SSLClientCertType"), sslClientCertType.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSLMode"))) {
        settings.Put(StringUtil2.FormatKey("SSLMode"), this.sslMode.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSLServerCert"))) {
        settings.Put(StringUtil2.FormatKey("SSLServerCert"), sslServerCert.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSOExchangeUrl"))) {
        settings.Put(StringUtil2.FormatKey("SSOExchangeUrl"), ssoExchangeUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSOLoginURL"))) {
        settings.Put(StringUtil2.FormatKey("SSOLoginURL"), this.ssoLoginUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("SSOProperties"))) {
        settings.Put(StringUtil2.FormatKey("SSOProperties"), this.ssoProperties.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("StorageBaseURL"))) {
        settings.Put(StringUtil2.FormatKey("StorageBaseURL"), storageBaseUrl.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Tables"))) {
        settings.Put(StringUtil2.FormatKey("Tables"), this.tables.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("TemporaryTokenDuration"))) {
        settings.Put(StringUtil2.FormatKey("TemporaryTokenDuration"), temporaryTokenDuration.ToString());
      }
      // timeout becomes "60" by default.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Timeout"))) {
        settings.Put(StringUtil2.FormatKey("Timeout"), timeout.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("TypeDetectionScheme"))) {
        settings.Put(StringUtil2.FormatKey("TypeDetectionScheme"), typeDetectionScheme.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("URI"))) {
        settings.Put(StringUtil2.FormatKey("URI"), uri.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("URISeparator"))) {
        settings.Put(StringUtil2.FormatKey("URISeparator"), uriSeparator.ToString());
      }
      // Flags such as useLakeFormation and useVirtualHosting are written as "False" and "True"
      // after ResetDefaults.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("UseLakeFormation"))) {
        settings.Put(StringUtil2.FormatKey("UseLakeFormation"), useLakeFormation.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("User"))) {
        settings.Put(StringUtil2.FormatKey("User"), user.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("UserDefinedViews"))) {
        settings.Put(StringUtil2.FormatKey("UserDefinedViews"), userDefinedViews.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("UseVirtualHosting"))) {
        settings.Put(StringUtil2.FormatKey("UseVirtualHosting"), useVirtualHosting.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("Views"))) {
        settings.Put(StringUtil2.FormatKey("Views"), views.ToString());
      }
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("XMLFormat"))) {
        settings.Put(StringUtil2.FormatKey("XMLFormat"), xmlFormat.ToString());
      }
      // XPath is the last key. The blocks are independent, so their order decides only the order
      // in which Put is called for missing keys.
      if (!settings.ContainsKey(StringUtil2.NormalizeKey("XPath"))) {
        settings.Put(StringUtil2.FormatKey("XPath"), xPath.ToString());
      }
    }
  }
}
