/*
 * Keeps 98 named connection settings in typed fields and lets callers reach each one by name
 * instead of by field. InitializeDefaults fills every field, ClearSetting puts one field back to
 * that same starting value, and TrySetSetting and TryGetSetting write and read a field through its
 * lowercase compact key. PopulateSettings copies every field into a HeaderCollection as text,
 * skipping keys already present. IsSettingName, GetSettingDisplayName and ListSettingNames only
 * answer questions about names and touch no field. Every method walks the settings in the same
 * order, so adding a setting means adding a matching block to each one.
 */
using System;
using System.Collections.Generic;

namespace OAuthClient {
  internal sealed partial class ConnectionSettings5 : SettingsBase {
    /// <summary>
    /// Assigns every field its starting value and overwrites anything TrySetSetting stored earlier,
    /// so calling it again resets the whole object. Of the 98 fields, 8 are bool, 4 are int and 86
    /// are strings. ClearSetting repeats these defaults as its own literals and does not call this
    /// method. A changed default therefore has to be copied into the matching ClearSetting block,
    /// or clearing a setting would give a different value from initialising it.
    /// </summary>
    public void InitializeDefaults() {
      // Text settings start as an empty string, not null. PopulateSettings later calls ToString on
      // each field, which needs a non-null string to work on.
      accessKey = "";
      apiKey = "";
      authorizationHeaderPrefix = "";
      authScheme = "";
      awsAccessKey = "";
      awsExternalId = "";
      awsPrincipalArn = "";
      // This is one of the string defaults that is not empty. After InitializeDefaults,
      // TryGetSetting("awsregion") reports "NORTHERNVIRGINIA", and PopulateSettings writes that
      // text too unless the collection already holds the key.
      awsRegion = "NORTHERNVIRGINIA";
      awsRoleArn = "";
      awsSecretKey = "";
      awsSessionToken = "";
      awsWebIdentityToken = "";
      azureAccessKey = "";
      azureEnvironment = "GLOBAL";
      azureSharedAccessSignature = "";
      azureStorageAccount = "";
      azureTenant = "";
      // This is the first of the 8 bool fields. TrySetSetting fills bools with Convert.ToBoolean,
      // and PopulateSettings writes them as "True" or "False", the capitalised form that
      // bool.ToString produces.
      backwardsCompatibilityMode = false;
      browsableSchemas = "";
      charset = "UTF-8";
      clientCulture = "";
      culture = "";
      customHeaders = "";
      customUrlParams = "";
      dataModel = "Document";
      dataSource = "";
      // The value looks numeric but is held as a string. TrySetSetting stores it with
      // Convert.ToString, and nothing here parses it, so any text is kept unchanged. In contrast,
      // maxRows holds its -1 as a real int.
      directoryRetrievalDepth = "-1";
      excludeFiles = "";
      flattenArrays = "";
      // Three bools start as true: this one, includeColumnHeaders and useVirtualHosting. The other
      // five start as false, and ClearSetting restores the same split.
      flattenObjects = true;
      fmt = "CsvDelimited";
      folderId = "";
      // format and jsonFormat both start as "JSON" but are separate fields with separate names.
      // Setting one through TrySetSetting leaves the other as it was.
      format = "JSON";
      includeColumnHeaders = true;
      includeDropboxTeamResources = false;
      includeFiles = "";
      includeItemsFromAllDrives = false;
      // The default is upper-case "OFF", the same text serverSideEncryption starts with.
      // TrySetSetting stores whatever casing the caller supplies, so "off" would be kept as lower
      // case.
      initiateOAuth = "OFF";
      jsonFormat = "JSON";
      // This is one of the 4 int fields. TrySetSetting converts input with Convert.ToInt32: "500"
      // becomes 500, while "5.5" throws FormatException. PopulateSettings later writes the default
      // as the text "-1".
      maxRows = -1;
      metadataDiscoveryUri = "";
      mfaSerialNumber = "";
      mfaToken = "";
      oauthAccessTokenUrl = "";
      oauthAuthorizationUrl = "";
      oauthGrantType = "CODE";
      oauthJwtAudience = "";
      oauthJwtCert = "";
      oauthJwtCertPassword = "";
      // The default is the single character "*", not an empty string. sshClientCertSubject uses
      // the same default, and ClearSetting restores "*" for both.
      oauthJwtCertSubject = "*";
      // oauthJwtCertType and sshClientCertType share the default "PEMKEY_BLOB". They are
      // independent fields, so changing one leaves the other alone.
      oauthJwtCertType = "PEMKEY_BLOB";
      oauthJwtEncryption = "RS256";
      oauthJwtEncryptionKey = "";
      oauthJwtHeaders = "";
      oauthJwtIssuer = "";
      oauthJwtSubject = "";
      // This is an int, unlike temporaryTokenDuration, whose default "3600" is a string.
      // TryGetSetting returns a boxed int here and a string there, so a caller casting the out
      // value must use the matching type for each.
      oauthJwtValidityTime = 3600;
      oauthPasswordGrantMode = "Post";
      oracleNamespace = "";
      // This int starts at 1000. ClearSetting("Pagesize") writes 1000 back rather than 0.
      pagesize = 1000;
      password = "";
      projectId = "";
      pseudoColumns = "";
      // The default is lower-case "none", where several other enumeration-like defaults here are
      // upper case, such as "OFF" or "AUTOMATIC". The exact text is what TryGetSetting and
      // PopulateSettings hand out.
      qualifyColumns = "none";
      region = "";
      // A depth held as the string "100", not as an int. A caller that needs a number has to parse
      // the string returned by TryGetSetting.
      rowScanDepth = "100";
      scope = "";
      secretKey = "";
      serverSideEncryption = "OFF";
      sharePointEdition = "SharePointOnline";
      simpleUploadLimit = "";
      sseContext = "";
      sseEnableS3BucketKeys = false;
      sseKey = "";
      sshAuthMode = "Password";
      sshClientCert = "";
      sshClientCertPassword = "";
      sshClientCertSubject = "*";
      sshClientCertType = "PEMKEY_BLOB";
      sshPassword = "";
      sshUser = "";
      sslMode = "AUTOMATIC";
      sslServerCert = "";
      ssoExchangeUrl = "";
      ssoLoginUrl = "";
      ssoProperties = "";
      storageBaseUrl = "";
      temporaryTokenDuration = "3600";
      // This is the last of the 4 int fields, alongside maxRows, oauthJwtValidityTime and
      // pagesize. PopulateSettings writes it as "60".
      timeout = 60;
      typeDetectionScheme = "RowScan";
      uri = "";
      // A one-character string. TrySetSetting accepts any text for it, including an empty string
      // or several characters, because Convert.ToString performs no checks.
      uriSeparator = ",";
      useLakeFormation = false;
      user = "";
      useVirtualHosting = true;
      // verbosity is a string, so TrySetSetting with the int 2 stores "2", and TryGetSetting then
      // returns the string "2", not an int.
      verbosity = "1";
      xmlFormat = "XML";
      xPath = "";
    }

    /// <summary>
    /// Resets one setting to its InitializeDefaults value and returns true. If no name matches, it
    /// returns false and changes nothing. Only the spaced display form is compared here, whereas
    /// IsSettingName also tests the compact form. The checks run top to bottom and stop at the
    /// first hit. Every literal is distinct, so the order affects only cost: "XPath" is the 98th
    /// comparison.
    /// </summary>
    public bool ClearSetting(string name) {
      // Each block compares the name with one display name. On a match, where Compare returns 0,
      // it writes the default and returns at once, so later blocks never run.
      if (TextComparer.Compare(name, "Access Key") == 0) {
        accessKey = "";
        return true;
      }

      if (TextComparer.Compare(name, "Api Key") == 0) {
        apiKey = "";
        return true;
      }

      if (TextComparer.Compare(name, "Authorization Header Prefix") == 0) {
        authorizationHeaderPrefix = "";
        return true;
      }

      if (TextComparer.Compare(name, "Auth Scheme") == 0) {
        authScheme = "";
        return true;
      }

      if (TextComparer.Compare(name, "AWS Access Key") == 0) {
        awsAccessKey = "";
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

      // The field is not cleared to empty. The default "NORTHERNVIRGINIA" is written back,
      // matching InitializeDefaults, so TryGetSetting("awsregion") afterwards reports that value
      // rather than "".
      if (TextComparer.Compare(name, "AWS Region") == 0) {
        awsRegion = "NORTHERNVIRGINIA";
        return true;
      }

      if (TextComparer.Compare(name, "AWS Role ARN") == 0) {
        awsRoleArn = "";
        return true;
      }

      if (TextComparer.Compare(name, "AWS Secret Key") == 0) {
        awsSecretKey = "";
        return true;
      }

      if (TextComparer.Compare(name, "AWS Session Token") == 0) {
        awsSessionToken = "";
        return true;
      }

      if (TextComparer.Compare(name, "AWS Web Identity Token") == 0) {
        awsWebIdentityToken = "";
        return true;
      }

      if (TextComparer.Compare(name, "Azure Access Key") == 0) {
        azureAccessKey = "";
        return true;
      }

      // The field resets to "GLOBAL", the same non-empty default InitializeDefaults sets, not to
      // an empty string.
      if (TextComparer.Compare(name, "Azure Environment") == 0) {
        azureEnvironment = "GLOBAL";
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

      // This bool clears to false, its default. flattenObjects, includeColumnHeaders and
      // useVirtualHosting clear to true instead, so "cleared" means "default", not "off".
      if (TextComparer.Compare(name, "Backwards Compatibility Mode") == 0) {
        backwardsCompatibilityMode = false;
        return true;
      }

      if (TextComparer.Compare(name, "Browsable Schemas") == 0) {
        browsableSchemas = "";
        return true;
      }

      // Clearing Charset gives "UTF-8" rather than an empty string, so PopulateSettings goes on
      // writing that encoding name after a clear.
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

      // Data Model resets to "Document". The comparison uses the spaced literal "Data Model", so
      // the compact "DataModel" is not one of the strings tested here.
      if (TextComparer.Compare(name, "Data Model") == 0) {
        dataModel = "Document";
        return true;
      }

      if (TextComparer.Compare(name, "Data Source") == 0) {
        dataSource = "";
        return true;
      }

      // The field is reset to the string "-1", not the int -1. This keeps the field's type the
      // same as the one TrySetSetting stores through Convert.ToString.
      if (TextComparer.Compare(name, "Directory Retrieval Depth") == 0) {
        directoryRetrievalDepth = "-1";
        return true;
      }

      if (TextComparer.Compare(name, "Exclude Files") == 0) {
        excludeFiles = "";
        return true;
      }

      if (TextComparer.Compare(name, "Flatten Arrays") == 0) {
        flattenArrays = "";
        return true;
      }

      // One of the bools whose default is true. Clearing Flatten Objects turns it back on.
      if (TextComparer.Compare(name, "Flatten Objects") == 0) {
        flattenObjects = true;
        return true;
      }

      // An all-caps literal. FMT and the other one-word names, such as Charset, Culture, Format
      // and Password, have no separate compact form, so this method and IsSettingName accept the
      // same string for them.
      if (TextComparer.Compare(name, "FMT") == 0) {
        fmt = "CsvDelimited";
        return true;
      }

      if (TextComparer.Compare(name, "Folder Id") == 0) {
        folderId = "";
        return true;
      }

      if (TextComparer.Compare(name, "Format") == 0) {
        format = "JSON";
        return true;
      }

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
        includeItemsFromAllDrives = false;
        return true;
      }

      // The field resets to "OFF" and keeps the exact casing of InitializeDefaults, so the text
      // PopulateSettings writes after a clear matches a fresh start.
      if (TextComparer.Compare(name, "Initiate OAuth") == 0) {
        initiateOAuth = "OFF";
        return true;
      }

      if (TextComparer.Compare(name, "JSON Format") == 0) {
        jsonFormat = "JSON";
        return true;
      }

      // This int resets to -1, the same default InitializeDefaults gives it, rather than 0.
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

      if (TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        oauthAccessTokenUrl = "";
        return true;
      }

      if (TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        oauthAuthorizationUrl = "";
        return true;
      }

      // The field resets to "CODE". That value also appears in InitializeDefaults, and the two
      // literals have to match.
      if (TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        oauthGrantType = "CODE";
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

      // The field resets to "*", not empty, matching InitializeDefaults and the SSH Client Cert
      // Subject block further down.
      if (TextComparer.Compare(name, "OAuth JWT Cert Subject") == 0) {
        oauthJwtCertSubject = "*";
        return true;
      }

      if (TextComparer.Compare(name, "OAuth JWT Cert Type") == 0) {
        oauthJwtCertType = "PEMKEY_BLOB";
        return true;
      }

      // The field resets to "RS256". As in every block here, no validation of the current value
      // happens before it is overwritten.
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

      // This int resets to 3600, whereas Temporary Token Duration resets to the string "3600". The
      // types differ even though the numbers agree.
      if (TextComparer.Compare(name, "OAuth JWT Validity Time") == 0) {
        oauthJwtValidityTime = 3600;
        return true;
      }

      // The field resets to "Post", with a capital P only, exactly as InitializeDefaults writes
      // it.
      if (TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        oauthPasswordGrantMode = "Post";
        return true;
      }

      if (TextComparer.Compare(name, "Oracle Namespace") == 0) {
        oracleNamespace = "";
        return true;
      }

      // Pagesize resets to 1000. The literal "Pagesize" is one word, so there is no spaced variant
      // to test.
      if (TextComparer.Compare(name, "Pagesize") == 0) {
        pagesize = 1000;
        return true;
      }

      // Secret-bearing fields like this one clear to an empty string, not null, so
      // PopulateSettings can still call ToString on them afterwards.
      if (TextComparer.Compare(name, "Password") == 0) {
        password = "";
        return true;
      }

      if (TextComparer.Compare(name, "Project Id") == 0) {
        projectId = "";
        return true;
      }

      if (TextComparer.Compare(name, "Pseudo Columns") == 0) {
        pseudoColumns = "";
        return true;
      }

      // The field resets to lower-case "none", matching InitializeDefaults.
      if (TextComparer.Compare(name, "Qualify Columns") == 0) {
        qualifyColumns = "none";
        return true;
      }

      if (TextComparer.Compare(name, "Region") == 0) {
        region = "";
        return true;
      }

      if (TextComparer.Compare(name, "Row Scan Depth") == 0) {
        rowScanDepth = "100";
        return true;
      }

      if (TextComparer.Compare(name, "Scope") == 0) {
        scope = "";
        return true;
      }

      if (TextComparer.Compare(name, "Secret Key") == 0) {
        secretKey = "";
        return true;
      }

      // The field resets to "OFF", the same text Initiate OAuth uses. These are two separate
      // fields with separate blocks.
      if (TextComparer.Compare(name, "Server Side Encryption") == 0) {
        serverSideEncryption = "OFF";
        return true;
      }

      // The field resets to "SharePointOnline". The display name tested is "Share Point Edition",
      // with a space inside "Share Point".
      if (TextComparer.Compare(name, "Share Point Edition") == 0) {
        sharePointEdition = "SharePointOnline";
        return true;
      }

      if (TextComparer.Compare(name, "Simple Upload Limit") == 0) {
        simpleUploadLimit = "";
        return true;
      }

      if (TextComparer.Compare(name, "SSE Context") == 0) {
        sseContext = "";
        return true;
      }

      if (TextComparer.Compare(name, "SSE Enable S3 Bucket Keys") == 0) {
        sseEnableS3BucketKeys = false;
        return true;
      }

      if (TextComparer.Compare(name, "SSE Key") == 0) {
        sseKey = "";
        return true;
      }

      // The field resets to the text "Password". The setting named Password, tested earlier, is a
      // different field and clears to an empty string.
      if (TextComparer.Compare(name, "SSH Auth Mode") == 0) {
        sshAuthMode = "Password";
        return true;
      }

      if (TextComparer.Compare(name, "SSH Client Cert") == 0) {
        sshClientCert = "";
        return true;
      }

      if (TextComparer.Compare(name, "SSH Client Cert Password") == 0) {
        sshClientCertPassword = "";
        return true;
      }

      if (TextComparer.Compare(name, "SSH Client Cert Subject") == 0) {
        sshClientCertSubject = "*";
        return true;
      }

      if (TextComparer.Compare(name, "SSH Client Cert Type") == 0) {
        sshClientCertType = "PEMKEY_BLOB";
        return true;
      }

      if (TextComparer.Compare(name, "SSH Password") == 0) {
        sshPassword = "";
        return true;
      }

      if (TextComparer.Compare(name, "SSH User") == 0) {
        sshUser = "";
        return true;
      }

      // The field resets to "AUTOMATIC", matching InitializeDefaults.
      if (TextComparer.Compare(name, "SSL Mode") == 0) {
        sslMode = "AUTOMATIC";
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
        ssoLoginUrl = "";
        return true;
      }

      if (TextComparer.Compare(name, "SSO Properties") == 0) {
        ssoProperties = "";
        return true;
      }

      if (TextComparer.Compare(name, "Storage Base URL") == 0) {
        storageBaseUrl = "";
        return true;
      }

      // The field resets to the string "3600". Compare OAuth JWT Validity Time, which resets to
      // the int 3600.
      if (TextComparer.Compare(name, "Temporary Token Duration") == 0) {
        temporaryTokenDuration = "3600";
        return true;
      }

      // The int resets to 60, which PopulateSettings then writes as "60".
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

      // The field resets to a single comma, its non-empty default.
      if (TextComparer.Compare(name, "URI Separator") == 0) {
        uriSeparator = ",";
        return true;
      }

      if (TextComparer.Compare(name, "Use Lake Formation") == 0) {
        useLakeFormation = false;
        return true;
      }

      if (TextComparer.Compare(name, "User") == 0) {
        user = "";
        return true;
      }

      // The last of the three bools whose default is true. Clearing Use Virtual Hosting therefore
      // enables it.
      if (TextComparer.Compare(name, "Use Virtual Hosting") == 0) {
        useVirtualHosting = true;
        return true;
      }

      // The field resets to the string "1". Like the other numeric-looking strings, it is never
      // parsed in this method.
      if (TextComparer.Compare(name, "Verbosity") == 0) {
        verbosity = "1";
        return true;
      }

      if (TextComparer.Compare(name, "XML Format") == 0) {
        xmlFormat = "XML";
        return true;
      }

      if (TextComparer.Compare(name, "XPath") == 0) {
        xPath = "";
        return true;
      }

      // Reached only when no literal matched. Nothing has been modified on this path, so false can
      // be read as "name not recognised".
      return false;
    }

    /// <summary>
    /// Builds a new list on every call, so a caller may add or remove entries without affecting
    /// later calls or this object. The 98 entries are the spaced display forms, in the same order
    /// as the other methods. They match the literals that ClearSetting, IsSettingName and
    /// GetSettingDisplayName compare. TryGetSetting and TrySetSetting compare lowercase compact
    /// names such as "accesskey" instead, so a listed name would need its spaces removed and its
    /// case lowered to equal those literals.
    /// </summary>
    public List<String> ListSettingNames() {
      // The entries follow the field order of InitializeDefaults; entry 8, "AWS Region", pairs
      // with awsRegion. Keeping that order lets the methods be compared line by line when a
      // setting is added.
      return new List<String> { "Access Key", "Api Key", "Authorization Header Prefix", "Auth Scheme",
          "AWS Access Key", "AWS External Id", "AWS Principal ARN", "AWS Region", "AWS Role ARN", "AWS Secret Key",
          "AWS Session Token", "AWS Web Identity Token", "Azure Access Key", "Azure Environment",
          "Azure Shared Access Signature", "Azure Storage Account", "Azure Tenant", "Backwards Compatibility Mode",
          "Browsable Schemas", "Charset", "Client Culture", "Culture", "Custom Headers", "Custom Url Params",
          "Data Model", "Data Source", "Directory Retrieval Depth", "Exclude Files", "Flatten Arrays",
          "Flatten Objects", "FMT", "Folder Id", "Format", "Include Column Headers", "Include Dropbox Team Resources",
          "Include Files", "Include Items From All Drives", "Initiate OAuth", "JSON Format", "Max Rows",
          "Metadata Discovery URI", "MFA Serial Number", "MFA Token", "OAuth Access Token URL", "OAuth Authorization URL",
          "OAuth Grant Type", "OAuth JWT Audience", "OAuth JWT Cert", "OAuth JWT Cert Password", "OAuth JWT Cert Subject",
          "OAuth JWT Cert Type", "OAuth JWT Encryption", "OAuth JWT Encryption Key", "OAuth JWT Headers",
          "OAuth JWT Issuer", "OAuth JWT Subject", "OAuth JWT Validity Time", "OAuth Password Grant Mode",
          "Oracle Namespace", "Pagesize", "Password", "Project Id", "Pseudo Columns", "Qualify Columns", "Region",
          "Row Scan Depth", "Scope", "Secret Key", "Server Side Encryption", "Share Point Edition", "Simple Upload Limit",
          "SSE Context", "SSE Enable S3 Bucket Keys", "SSE Key", "SSH Auth Mode", "SSH Client Cert",
          "SSH Client Cert Password", "SSH Client Cert Subject", "SSH Client Cert Type", "SSH Password", "SSH User",
          "SSL Mode", "SSL Server Cert", "SSO Exchange Url", "SSO Login URL", "SSO Properties", "Storage Base URL",
          "Temporary Token Duration", "Timeout", "Type Detection Scheme", "URI", "URI Separator", "Use Lake Formation",
          "User", "Use Virtual Hosting", "Verbosity", "XML Format", "XPath" };
    }

    /// <summary>
    /// Reports whether a name belongs to this set of settings, without touching any field. Each
    /// block tries the compact form first and then the spaced form, so both "AzureTenant" and
    /// "Azure Tenant" return true. An unrecognised name costs 196 Compare calls, two for each of
    /// the 98 settings, before the final false.
    /// </summary>
    public bool IsSettingName(string name) {
      // The || short-circuits, so when the compact literal matches, the spaced one is never
      // compared.
      if (TextComparer.Compare(name, "AccessKey") == 0 || TextComparer.Compare(name, "Access Key") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "ApiKey") == 0 || TextComparer.Compare(name, "Api Key") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "AuthorizationHeaderPrefix") == 0 || TextComparer.Compare(name, "Authorization Header Prefix") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "AuthScheme") == 0 || TextComparer.Compare(name, "Auth Scheme") == 0) {
        return true;
      }

      // Compact forms keep acronyms in upper case, "AWSAccessKey" rather than the field's
      // awsAccessKey casing. Only these literals, passed to TextComparer.Compare, decide a match.
      if (TextComparer.Compare(name, "AWSAccessKey") == 0 || TextComparer.Compare(name, "AWS Access Key") == 0) {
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

      // For one-word names such as Charset, both literals are the same string. The second
      // comparison repeats the first and can never turn a miss into a hit.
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

      if (TextComparer.Compare(name, "FlattenArrays") == 0 || TextComparer.Compare(name, "Flatten Arrays") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "FlattenObjects") == 0 || TextComparer.Compare(name, "Flatten Objects") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "FMT") == 0 || TextComparer.Compare(name, "FMT") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "FolderId") == 0 || TextComparer.Compare(name, "Folder Id") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "Format") == 0 || TextComparer.Compare(name, "Format") == 0) {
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

      if (TextComparer.Compare(name, "InitiateOAuth") == 0 || TextComparer.Compare(name, "Initiate OAuth") == 0) {
        return true;
      }

      // The compact form "JSONFormat" and the spaced "JSON Format" both resolve here.
      // TryGetSetting instead expects "jsonformat" for the same field.
      if (TextComparer.Compare(name, "JSONFormat") == 0 || TextComparer.Compare(name, "JSON Format") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "MaxRows") == 0 || TextComparer.Compare(name, "Max Rows") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "MetadataDiscoveryURI") == 0 || TextComparer.Compare(name, "Metadata Discovery URI") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "MFASerialNumber") == 0 || TextComparer.Compare(name, "MFA Serial Number") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "MFAToken") == 0 || TextComparer.Compare(name, "MFA Token") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "OAuthGrantType") == 0 || TextComparer.Compare(name, "OAuth Grant Type") == 0) {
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

      if (TextComparer.Compare(name, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "OracleNamespace") == 0 || TextComparer.Compare(name, "Oracle Namespace") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "Pagesize") == 0 || TextComparer.Compare(name, "Pagesize") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "Password") == 0 || TextComparer.Compare(name, "Password") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "ProjectId") == 0 || TextComparer.Compare(name, "Project Id") == 0) {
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

      if (TextComparer.Compare(name, "SharePointEdition") == 0 || TextComparer.Compare(name, "Share Point Edition") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "SimpleUploadLimit") == 0 || TextComparer.Compare(name, "Simple Upload Limit") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "SSEContext") == 0 || TextComparer.Compare(name, "SSE Context") == 0) {
        return true;
      }

      // The compact form keeps the digit, "SSEEnableS3BucketKeys". The lowercase key that
      // TryGetSetting and TrySetSetting compare is "sseenables3bucketkeys".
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

      if (TextComparer.Compare(name, "SSLMode") == 0 || TextComparer.Compare(name, "SSL Mode") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "SSLServerCert") == 0 || TextComparer.Compare(name, "SSL Server Cert") == 0) {
        return true;
      }

      // "SSOExchangeUrl" ends in "Url", while the neighbouring "SSOLoginURL" ends in "URL". Each
      // literal has to be kept exactly as written for the same spelling to keep resolving.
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

      if (TextComparer.Compare(name, "TemporaryTokenDuration") == 0 || TextComparer.Compare(name, "Temporary Token Duration") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "Timeout") == 0 || TextComparer.Compare(name, "Timeout") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "TypeDetectionScheme") == 0 || TextComparer.Compare(name, "Type Detection Scheme") == 0) {
        return true;
      }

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

      if (TextComparer.Compare(name, "UseVirtualHosting") == 0 || TextComparer.Compare(name, "Use Virtual Hosting") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "Verbosity") == 0 || TextComparer.Compare(name, "Verbosity") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "XMLFormat") == 0 || TextComparer.Compare(name, "XML Format") == 0) {
        return true;
      }

      if (TextComparer.Compare(name, "XPath") == 0 || TextComparer.Compare(name, "XPath") == 0) {
        return true;
      }

      // Reached after all 196 comparisons fail. No state is read or written, so the method can be
      // called at any time, even before InitializeDefaults.
      return false;
    }

    /// <summary>
    /// Looks up a field by its lowercase compact name and hands it back boxed as object: a string
    /// for 86 fields, a bool for 8 and an int for 4, so the caller has to cast to the matching
    /// type. For an unrecognised name it returns false with value left null. It reads only the
    /// current field, so the result reflects whichever of InitializeDefaults, ClearSetting or
    /// TrySetSetting last wrote it.
    /// </summary>
    public bool TryGetSetting(string name, out object value) {
      // value is assigned before any check because an out parameter has to be set on every return
      // path. The false path therefore yields null, never a stale value.
      value = null;
      // The keys here are compact names in lower case, so "AccessKey" becomes "accesskey". Spaced
      // names such as "Access Key" from ListSettingNames are not among these literals.
      if (TextComparer.Compare(name, "accesskey") == 0) {
        value = accessKey;
        return true;
      }

      if (TextComparer.Compare(name, "apikey") == 0) {
        value = apiKey;
        return true;
      }

      if (TextComparer.Compare(name, "authorizationheaderprefix") == 0) {
        value = authorizationHeaderPrefix;
        return true;
      }

      if (TextComparer.Compare(name, "authscheme") == 0) {
        value = authScheme;
        return true;
      }

      if (TextComparer.Compare(name, "awsaccesskey") == 0) {
        value = awsAccessKey;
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

      // Right after InitializeDefaults this returns "NORTHERNVIRGINIA", so a caller cannot rely on
      // empty meaning "not configured" for this setting.
      if (TextComparer.Compare(name, "awsregion") == 0) {
        value = awsRegion;
        return true;
      }

      if (TextComparer.Compare(name, "awsrolearn") == 0) {
        value = awsRoleArn;
        return true;
      }

      if (TextComparer.Compare(name, "awssecretkey") == 0) {
        value = awsSecretKey;
        return true;
      }

      if (TextComparer.Compare(name, "awssessiontoken") == 0) {
        value = awsSessionToken;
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
        value = azureEnvironment;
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

      // This block boxes a bool. Casting the out value with (bool)value works, while (string)value
      // throws InvalidCastException.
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

      // Returns the string "-1" by default, whereas maxrows returns -1 as an int. Code that reads
      // both should not assume one numeric type.
      if (TextComparer.Compare(name, "directoryretrievaldepth") == 0) {
        value = directoryRetrievalDepth;
        return true;
      }

      if (TextComparer.Compare(name, "excludefiles") == 0) {
        value = excludeFiles;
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

      if (TextComparer.Compare(name, "fmt") == 0) {
        value = fmt;
        return true;
      }

      if (TextComparer.Compare(name, "folderid") == 0) {
        value = folderId;
        return true;
      }

      if (TextComparer.Compare(name, "format") == 0) {
        value = format;
        return true;
      }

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
        value = includeItemsFromAllDrives;
        return true;
      }

      if (TextComparer.Compare(name, "initiateoauth") == 0) {
        value = initiateOAuth;
        return true;
      }

      if (TextComparer.Compare(name, "jsonformat") == 0) {
        value = jsonFormat;
        return true;
      }

      // This block boxes an int, so the default arrives as the int -1, not the text "-1" that
      // PopulateSettings writes for the same field.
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

      if (TextComparer.Compare(name, "oauthgranttype") == 0) {
        value = oauthGrantType;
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

      // Returns a boxed int, 3600 after InitializeDefaults. Unboxing it with (long)value throws
      // InvalidCastException, because a boxed int only unboxes to int.
      if (TextComparer.Compare(name, "oauthjwtvaliditytime") == 0) {
        value = oauthJwtValidityTime;
        return true;
      }

      if (TextComparer.Compare(name, "oauthpasswordgrantmode") == 0) {
        value = oauthPasswordGrantMode;
        return true;
      }

      if (TextComparer.Compare(name, "oraclenamespace") == 0) {
        value = oracleNamespace;
        return true;
      }

      if (TextComparer.Compare(name, "pagesize") == 0) {
        value = pagesize;
        return true;
      }

      // Returns the stored password text unmasked, exactly like any other string field.
      if (TextComparer.Compare(name, "password") == 0) {
        value = password;
        return true;
      }

      if (TextComparer.Compare(name, "projectid") == 0) {
        value = projectId;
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

      if (TextComparer.Compare(name, "rowscandepth") == 0) {
        value = rowScanDepth;
        return true;
      }

      if (TextComparer.Compare(name, "scope") == 0) {
        value = scope;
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
        value = sharePointEdition;
        return true;
      }

      if (TextComparer.Compare(name, "simpleuploadlimit") == 0) {
        value = simpleUploadLimit;
        return true;
      }

      if (TextComparer.Compare(name, "ssecontext") == 0) {
        value = sseContext;
        return true;
      }

      // Returns a boxed bool, false by default. The name keeps the digit 3 from the display form
      // "SSE Enable S3 Bucket Keys".
      if (TextComparer.Compare(name, "sseenables3bucketkeys") == 0) {
        value = sseEnableS3BucketKeys;
        return true;
      }

      if (TextComparer.Compare(name, "ssekey") == 0) {
        value = sseKey;
        return true;
      }

      if (TextComparer.Compare(name, "sshauthmode") == 0) {
        value = sshAuthMode;
        return true;
      }

      if (TextComparer.Compare(name, "sshclientcert") == 0) {
        value = sshClientCert;
        return true;
      }

      if (TextComparer.Compare(name, "sshclientcertpassword") == 0) {
        value = sshClientCertPassword;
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
        value = sshPassword;
        return true;
      }

      if (TextComparer.Compare(name, "sshuser") == 0) {
        value = sshUser;
        return true;
      }

      if (TextComparer.Compare(name, "sslmode") == 0) {
        value = sslMode;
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
        value = ssoLoginUrl;
        return true;
      }

      if (TextComparer.Compare(name, "ssoproperties") == 0) {
        value = ssoProperties;
        return true;
      }

      if (TextComparer.Compare(name, "storagebaseurl") == 0) {
        value = storageBaseUrl;
        return true;
      }

      // Returns a string, "3600" by default, even though the value reads as a number. Compare
      // oauthjwtvaliditytime just above, which returns an int.
      if (TextComparer.Compare(name, "temporarytokenduration") == 0) {
        value = temporaryTokenDuration;
        return true;
      }

      if (TextComparer.Compare(name, "timeout") == 0) {
        value = timeout;
        return true;
      }

      if (TextComparer.Compare(name, "typedetectionscheme") == 0) {
        value = typeDetectionScheme;
        return true;
      }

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

      // Returns a boxed bool that is true after InitializeDefaults, one of the three bools with
      // that default.
      if (TextComparer.Compare(name, "usevirtualhosting") == 0) {
        value = useVirtualHosting;
        return true;
      }

      if (TextComparer.Compare(name, "verbosity") == 0) {
        value = verbosity;
        return true;
      }

      if (TextComparer.Compare(name, "xmlformat") == 0) {
        value = xmlFormat;
        return true;
      }

      if (TextComparer.Compare(name, "xpath") == 0) {
        value = xPath;
        return true;
      }

      // When no key matched, value still holds the null assigned at the top.
      return false;
    }

    /// <summary>
    /// Writes one field from any object, choosing the Convert method by the field's type:
    /// Convert.ToString for strings, Convert.ToBoolean for bools and Convert.ToInt32 for ints. True
    /// means the name matched and the field was written; false means no name matched and nothing
    /// changed. A value Convert cannot handle throws out of this method instead of returning false.
    /// The field then keeps its old value, because the assignment never completes.
    /// </summary>
    public bool TrySetSetting(string name, object value) {
      if (TextComparer.Compare(name, "accesskey") == 0) {
        // Convert.ToString turns null into "" and formats other objects with their ToString in the
        // current culture. For example, the double 1.5 may be stored as "1,5" under a culture that
        // uses a comma as its decimal separator.
        accessKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "apikey") == 0) {
        apiKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "authorizationheaderprefix") == 0) {
        authorizationHeaderPrefix = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "authscheme") == 0) {
        authScheme = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awsaccesskey") == 0) {
        awsAccessKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awsexternalid") == 0) {
        awsExternalId = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awsprincipalarn") == 0) {
        awsPrincipalArn = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awsregion") == 0) {
        awsRegion = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awsrolearn") == 0) {
        awsRoleArn = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awssecretkey") == 0) {
        awsSecretKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awssessiontoken") == 0) {
        awsSessionToken = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "awswebidentitytoken") == 0) {
        awsWebIdentityToken = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "azureaccesskey") == 0) {
        azureAccessKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "azureenvironment") == 0) {
        azureEnvironment = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "azuresharedaccesssignature") == 0) {
        azureSharedAccessSignature = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "azurestorageaccount") == 0) {
        azureStorageAccount = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "azuretenant") == 0) {
        azureTenant = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "backwardscompatibilitymode") == 0) {
        // Convert.ToBoolean accepts a bool, a number (non-zero is true), or the strings "True" and
        // "False" in any case with surrounding spaces. The strings "yes" or "1" throw
        // FormatException, and null gives false.
        backwardsCompatibilityMode = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "browsableschemas") == 0) {
        browsableSchemas = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "charset") == 0) {
        charset = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "clientculture") == 0) {
        clientCulture = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "culture") == 0) {
        culture = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "customheaders") == 0) {
        customHeaders = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "customurlparams") == 0) {
        customUrlParams = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "datamodel") == 0) {
        dataModel = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "datasource") == 0) {
        dataSource = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "directoryretrievaldepth") == 0) {
        // Stored as text through Convert.ToString, so passing the int 3 stores "3", and
        // TryGetSetting later returns the string "3".
        directoryRetrievalDepth = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "excludefiles") == 0) {
        excludeFiles = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "flattenarrays") == 0) {
        flattenArrays = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "flattenobjects") == 0) {
        // Passing the string "false" sets false, and so does the int 0, because Convert.ToBoolean
        // maps zero to false and any other number to true.
        flattenObjects = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "fmt") == 0) {
        fmt = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "folderid") == 0) {
        folderId = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "format") == 0) {
        format = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "includecolumnheaders") == 0) {
        includeColumnHeaders = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "includedropboxteamresources") == 0) {
        includeDropboxTeamResources = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "includefiles") == 0) {
        includeFiles = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "includeitemsfromalldrives") == 0) {
        includeItemsFromAllDrives = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "initiateoauth") == 0) {
        initiateOAuth = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "jsonformat") == 0) {
        jsonFormat = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "maxrows") == 0) {
        // Convert.ToInt32 parses strings such as "250" to 250. On a tie it rounds a double to the
        // nearest even number, so 2.5 gives 2 and 3.5 gives 4. A value beyond int range, such as
        // 3000000000L, throws OverflowException, and null becomes 0.
        maxRows = Convert.ToInt32(value);
        return true;
      }

      if (TextComparer.Compare(name, "metadatadiscoveryuri") == 0) {
        metadataDiscoveryUri = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "mfaserialnumber") == 0) {
        mfaSerialNumber = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "mfatoken") == 0) {
        mfaToken = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthaccesstokenurl") == 0) {
        oauthAccessTokenUrl = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthauthorizationurl") == 0) {
        oauthAuthorizationUrl = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthgranttype") == 0) {
        oauthGrantType = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtaudience") == 0) {
        oauthJwtAudience = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtcert") == 0) {
        oauthJwtCert = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtcertpassword") == 0) {
        oauthJwtCertPassword = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtcertsubject") == 0) {
        oauthJwtCertSubject = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtcerttype") == 0) {
        oauthJwtCertType = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtencryption") == 0) {
        oauthJwtEncryption = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtencryptionkey") == 0) {
        oauthJwtEncryptionKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtheaders") == 0) {
        oauthJwtHeaders = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtissuer") == 0) {
        oauthJwtIssuer = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtsubject") == 0) {
        oauthJwtSubject = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthjwtvaliditytime") == 0) {
        // Passing "3600" stores the int 3600. Passing "1h" throws FormatException, which leaves
        // the previous value in place.
        oauthJwtValidityTime = Convert.ToInt32(value);
        return true;
      }

      if (TextComparer.Compare(name, "oauthpasswordgrantmode") == 0) {
        oauthPasswordGrantMode = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "oraclenamespace") == 0) {
        oracleNamespace = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "pagesize") == 0) {
        // null becomes 0 here, since Convert.ToInt32 returns 0 for a null object rather than
        // throwing. Zero and negative numbers are stored as given.
        pagesize = Convert.ToInt32(value);
        return true;
      }

      if (TextComparer.Compare(name, "password") == 0) {
        password = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "projectid") == 0) {
        projectId = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "pseudocolumns") == 0) {
        pseudoColumns = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "qualifycolumns") == 0) {
        qualifyColumns = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "region") == 0) {
        region = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "rowscandepth") == 0) {
        // Stored as a string, so the int 100 and the string "100" end up identical, and
        // TryGetSetting returns "100" either way.
        rowScanDepth = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "scope") == 0) {
        scope = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "secretkey") == 0) {
        secretKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "serversideencryption") == 0) {
        serverSideEncryption = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sharepointedition") == 0) {
        sharePointEdition = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "simpleuploadlimit") == 0) {
        simpleUploadLimit = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "ssecontext") == 0) {
        sseContext = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sseenables3bucketkeys") == 0) {
        sseEnableS3BucketKeys = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "ssekey") == 0) {
        sseKey = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sshauthmode") == 0) {
        sshAuthMode = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sshclientcert") == 0) {
        sshClientCert = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sshclientcertpassword") == 0) {
        sshClientCertPassword = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sshclientcertsubject") == 0) {
        sshClientCertSubject = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sshclientcerttype") == 0) {
        sshClientCertType = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sshpassword") == 0) {
        sshPassword = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sshuser") == 0) {
        sshUser = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sslmode") == 0) {
        sslMode = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "sslservercert") == 0) {
        sslServerCert = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "ssoexchangeurl") == 0) {
        ssoExchangeUrl = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "ssologinurl") == 0) {
        ssoLoginUrl = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "ssoproperties") == 0) {
        ssoProperties = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "storagebaseurl") == 0) {
        storageBaseUrl = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "temporarytokenduration") == 0) {
        // Unlike oauthjwtvaliditytime, passing the int 3600 here stores the string "3600", so a
        // later TryGetSetting returns a string.
        temporaryTokenDuration = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "timeout") == 0) {
        // Convert.ToInt32 maps a bool to 1 or 0, so passing true sets a timeout of 1.
        timeout = Convert.ToInt32(value);
        return true;
      }

      if (TextComparer.Compare(name, "typedetectionscheme") == 0) {
        typeDetectionScheme = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "uri") == 0) {
        uri = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "uriseparator") == 0) {
        uriSeparator = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "uselakeformation") == 0) {
        // A bool target: the string "True" sets true, and a string such as "on" throws
        // FormatException before the field changes.
        useLakeFormation = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "user") == 0) {
        user = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "usevirtualhosting") == 0) {
        useVirtualHosting = Convert.ToBoolean(value);
        return true;
      }

      if (TextComparer.Compare(name, "verbosity") == 0) {
        verbosity = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "xmlformat") == 0) {
        xmlFormat = Convert.ToString(value);
        return true;
      }

      if (TextComparer.Compare(name, "xpath") == 0) {
        xPath = Convert.ToString(value);
        return true;
      }

      // Reached only when no key matched. The value argument is never converted on this path, so
      // an unconvertible value does not throw.
      return false;
    }

    /// <summary>
    /// Maps either the compact or the spaced form of a name to the spaced form that
    /// ListSettingNames lists; for example, "SSEEnableS3BucketKeys" gives "SSE Enable S3 Bucket
    /// Keys". An unrecognised name yields an empty string rather than null, so callers test for "".
    /// The returned text is always the literal in the code, never the caller's input, so the
    /// result's casing is fixed whatever casing the comparer let through.
    /// </summary>
    public string GetSettingDisplayName(string name) {
      // Mirrors the pair of literals in IsSettingName, so a name that passes IsSettingName gets a
      // non-empty result here as long as both methods stay in step.
      if (TextComparer.Compare(name, "AccessKey") == 0 || TextComparer.Compare(name, "Access Key") == 0) {
        return "Access Key";
      }

      if (TextComparer.Compare(name, "ApiKey") == 0 || TextComparer.Compare(name, "Api Key") == 0) {
        return "Api Key";
      }

      if (TextComparer.Compare(name, "AuthorizationHeaderPrefix") == 0 || TextComparer.Compare(name, "Authorization Header Prefix") == 0) {
        return "Authorization Header Prefix";
      }

      if (TextComparer.Compare(name, "AuthScheme") == 0 || TextComparer.Compare(name, "Auth Scheme") == 0) {
        return "Auth Scheme";
      }

      if (TextComparer.Compare(name, "AWSAccessKey") == 0 || TextComparer.Compare(name, "AWS Access Key") == 0) {
        return "AWS Access Key";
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

      // For one-word names, both comparisons test the same literal, and the returned text equals
      // the input literal itself.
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

      if (TextComparer.Compare(name, "FlattenArrays") == 0 || TextComparer.Compare(name, "Flatten Arrays") == 0) {
        return "Flatten Arrays";
      }

      if (TextComparer.Compare(name, "FlattenObjects") == 0 || TextComparer.Compare(name, "Flatten Objects") == 0) {
        return "Flatten Objects";
      }

      if (TextComparer.Compare(name, "FMT") == 0 || TextComparer.Compare(name, "FMT") == 0) {
        return "FMT";
      }

      if (TextComparer.Compare(name, "FolderId") == 0 || TextComparer.Compare(name, "Folder Id") == 0) {
        return "Folder Id";
      }

      if (TextComparer.Compare(name, "Format") == 0 || TextComparer.Compare(name, "Format") == 0) {
        return "Format";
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

      if (TextComparer.Compare(name, "InitiateOAuth") == 0 || TextComparer.Compare(name, "Initiate OAuth") == 0) {
        return "Initiate OAuth";
      }

      if (TextComparer.Compare(name, "JSONFormat") == 0 || TextComparer.Compare(name, "JSON Format") == 0) {
        return "JSON Format";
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

      if (TextComparer.Compare(name, "OAuthAccessTokenURL") == 0 || TextComparer.Compare(name, "OAuth Access Token URL") == 0) {
        return "OAuth Access Token URL";
      }

      if (TextComparer.Compare(name, "OAuthAuthorizationURL") == 0 || TextComparer.Compare(name, "OAuth Authorization URL") == 0) {
        return "OAuth Authorization URL";
      }

      if (TextComparer.Compare(name, "OAuthGrantType") == 0 || TextComparer.Compare(name, "OAuth Grant Type") == 0) {
        return "OAuth Grant Type";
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

      if (TextComparer.Compare(name, "OAuthPasswordGrantMode") == 0 || TextComparer.Compare(name, "OAuth Password Grant Mode") == 0) {
        return "OAuth Password Grant Mode";
      }

      if (TextComparer.Compare(name, "OracleNamespace") == 0 || TextComparer.Compare(name, "Oracle Namespace") == 0) {
        return "Oracle Namespace";
      }

      if (TextComparer.Compare(name, "Pagesize") == 0 || TextComparer.Compare(name, "Pagesize") == 0) {
        return "Pagesize";
      }

      if (TextComparer.Compare(name, "Password") == 0 || TextComparer.Compare(name, "Password") == 0) {
        return "Password";
      }

      if (TextComparer.Compare(name, "ProjectId") == 0 || TextComparer.Compare(name, "Project Id") == 0) {
        return "Project Id";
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

      if (TextComparer.Compare(name, "SSLMode") == 0 || TextComparer.Compare(name, "SSL Mode") == 0) {
        return "SSL Mode";
      }

      if (TextComparer.Compare(name, "SSLServerCert") == 0 || TextComparer.Compare(name, "SSL Server Cert") == 0) {
        return "SSL Server Cert";
      }

      // Returns "SSO Exchange Url", with a lower-case "rl", while "SSO Login URL" below is upper
      // case. These returned strings must stay identical to the ones ListSettingNames and
      // ClearSetting use, or a round trip from display name to ClearSetting would fail.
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

      if (TextComparer.Compare(name, "URISeparator") == 0 || TextComparer.Compare(name, "URI Separator") == 0) {
        return "URI Separator";
      }

      if (TextComparer.Compare(name, "UseLakeFormation") == 0 || TextComparer.Compare(name, "Use Lake Formation") == 0) {
        return "Use Lake Formation";
      }

      if (TextComparer.Compare(name, "User") == 0 || TextComparer.Compare(name, "User") == 0) {
        return "User";
      }

      if (TextComparer.Compare(name, "UseVirtualHosting") == 0 || TextComparer.Compare(name, "Use Virtual Hosting") == 0) {
        return "Use Virtual Hosting";
      }

      if (TextComparer.Compare(name, "Verbosity") == 0 || TextComparer.Compare(name, "Verbosity") == 0) {
        return "Verbosity";
      }

      if (TextComparer.Compare(name, "XMLFormat") == 0 || TextComparer.Compare(name, "XML Format") == 0) {
        return "XML Format";
      }

      if (TextComparer.Compare(name, "XPath") == 0 || TextComparer.Compare(name, "XPath") == 0) {
        return "XPath";
      }

      // An empty string is the only result that signals an unrecognised name. It is never a valid
      // display name, so it cannot be confused with a real setting.
      return "";
    }

    /// <summary>
    /// Copies all 98 fields into settings as text, but only for keys the collection does not
    /// already contain, so values placed there before the call win over this object's fields.
    /// Presence is checked with StringUtil2.LookupKey, and the entry is written with
    /// StringUtil2.StoreKey, both applied to the same compact name. Each key is tested on its own,
    /// so a preset entry for one key does not stop later keys from being filled.
    /// </summary>
    public void PopulateSettings(HeaderCollection settings) {
      // Each field is turned into text by its own ToString: strings are unchanged, bools become
      // "True" or "False", and ints are formatted in the current culture, so maxRows -1 normally
      // becomes "-1".
      if (!settings.ContainsKey(StringUtil2.LookupKey("AccessKey"))) {
        // Calling ToString on a string field needs a non-null value. InitializeDefaults and
        // ClearSetting assign only non-null literals, so running InitializeDefaults before this
        // method meets that condition.
        settings.Set(StringUtil2.StoreKey("AccessKey"), accessKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("ApiKey"))) {
        settings.Set(StringUtil2.StoreKey("ApiKey"), apiKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AuthorizationHeaderPrefix"))) {
        settings.Set(StringUtil2.StoreKey("AuthorizationHeaderPrefix"), authorizationHeaderPrefix.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AuthScheme"))) {
        settings.Set(StringUtil2.StoreKey("AuthScheme"), authScheme.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSAccessKey"))) {
        settings.Set(StringUtil2.StoreKey("AWSAccessKey"), awsAccessKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSExternalId"))) {
        settings.Set(StringUtil2.StoreKey("AWSExternalId"), awsExternalId.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSPrincipalARN"))) {
        settings.Set(StringUtil2.StoreKey("AWSPrincipalARN"), awsPrincipalArn.ToString());
      }

      // Writes "NORTHERNVIRGINIA" when the caller set nothing else, because that is the field's
      // default.
      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSRegion"))) {
        settings.Set(StringUtil2.StoreKey("AWSRegion"), awsRegion.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSRoleARN"))) {
        settings.Set(StringUtil2.StoreKey("AWSRoleARN"), awsRoleArn.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSSecretKey"))) {
        settings.Set(StringUtil2.StoreKey("AWSSecretKey"), awsSecretKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSSessionToken"))) {
        settings.Set(StringUtil2.StoreKey("AWSSessionToken"), awsSessionToken.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AWSWebIdentityToken"))) {
        settings.Set(StringUtil2.StoreKey("AWSWebIdentityToken"), awsWebIdentityToken.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AzureAccessKey"))) {
        settings.Set(StringUtil2.StoreKey("AzureAccessKey"), azureAccessKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AzureEnvironment"))) {
        settings.Set(StringUtil2.StoreKey("AzureEnvironment"), azureEnvironment.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AzureSharedAccessSignature"))) {
        settings.Set(StringUtil2.StoreKey("AzureSharedAccessSignature"), azureSharedAccessSignature.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AzureStorageAccount"))) {
        settings.Set(StringUtil2.StoreKey("AzureStorageAccount"), azureStorageAccount.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("AzureTenant"))) {
        settings.Set(StringUtil2.StoreKey("AzureTenant"), azureTenant.ToString());
      }

      // Writes "False" by default, with the capital F that bool.ToString produces, not the
      // lower-case "false".
      if (!settings.ContainsKey(StringUtil2.LookupKey("BackwardsCompatibilityMode"))) {
        settings.Set(StringUtil2.StoreKey("BackwardsCompatibilityMode"), backwardsCompatibilityMode.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("BrowsableSchemas"))) {
        settings.Set(StringUtil2.StoreKey("BrowsableSchemas"), browsableSchemas.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("Charset"))) {
        settings.Set(StringUtil2.StoreKey("Charset"), charset.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("ClientCulture"))) {
        settings.Set(StringUtil2.StoreKey("ClientCulture"), clientCulture.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("Culture"))) {
        settings.Set(StringUtil2.StoreKey("Culture"), culture.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("CustomHeaders"))) {
        settings.Set(StringUtil2.StoreKey("CustomHeaders"), customHeaders.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("CustomUrlParams"))) {
        settings.Set(StringUtil2.StoreKey("CustomUrlParams"), customUrlParams.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("DataModel"))) {
        settings.Set(StringUtil2.StoreKey("DataModel"), dataModel.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("DataSource"))) {
        settings.Set(StringUtil2.StoreKey("DataSource"), dataSource.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("DirectoryRetrievalDepth"))) {
        settings.Set(StringUtil2.StoreKey("DirectoryRetrievalDepth"), directoryRetrievalDepth.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("ExcludeFiles"))) {
        settings.Set(StringUtil2.StoreKey("ExcludeFiles"), excludeFiles.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("FlattenArrays"))) {
        settings.Set(StringUtil2.StoreKey("FlattenArrays"), flattenArrays.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("FlattenObjects"))) {
        settings.Set(StringUtil2.StoreKey("FlattenObjects"), flattenObjects.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("FMT"))) {
        settings.Set(StringUtil2.StoreKey("FMT"), fmt.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("FolderId"))) {
        settings.Set(StringUtil2.StoreKey("FolderId"), folderId.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("Format"))) {
        settings.Set(StringUtil2.StoreKey("Format"), format.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("IncludeColumnHeaders"))) {
        settings.Set(StringUtil2.StoreKey("IncludeColumnHeaders"), includeColumnHeaders.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("IncludeDropboxTeamResources"))) {
        settings.Set(StringUtil2.StoreKey("IncludeDropboxTeamResources"), includeDropboxTeamResources.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("IncludeFiles"))) {
        settings.Set(StringUtil2.StoreKey("IncludeFiles"), includeFiles.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("IncludeItemsFromAllDrives"))) {
        settings.Set(StringUtil2.StoreKey("IncludeItemsFromAllDrives"), includeItemsFromAllDrives.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("InitiateOAuth"))) {
        settings.Set(StringUtil2.StoreKey("InitiateOAuth"), initiateOAuth.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("JSONFormat"))) {
        settings.Set(StringUtil2.StoreKey("JSONFormat"), jsonFormat.ToString());
      }

      // Writes "-1" by default. This key's value is the int's text, while DirectoryRetrievalDepth
      // below writes its string field unchanged.
      if (!settings.ContainsKey(StringUtil2.LookupKey("MaxRows"))) {
        settings.Set(StringUtil2.StoreKey("MaxRows"), maxRows.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("MetadataDiscoveryURI"))) {
        settings.Set(StringUtil2.StoreKey("MetadataDiscoveryURI"), metadataDiscoveryUri.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("MFASerialNumber"))) {
        settings.Set(StringUtil2.StoreKey("MFASerialNumber"), mfaSerialNumber.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("MFAToken"))) {
        settings.Set(StringUtil2.StoreKey("MFAToken"), mfaToken.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthAccessTokenURL"))) {
        settings.Set(StringUtil2.StoreKey("OAuthAccessTokenURL"), oauthAccessTokenUrl.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthAuthorizationURL"))) {
        settings.Set(StringUtil2.StoreKey("OAuthAuthorizationURL"), oauthAuthorizationUrl.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthGrantType"))) {
        settings.Set(StringUtil2.StoreKey("OAuthGrantType"), oauthGrantType.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTAudience"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTAudience"), oauthJwtAudience.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTCert"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTCert"), oauthJwtCert.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTCertPassword"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTCertPassword"), oauthJwtCertPassword.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTCertSubject"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTCertSubject"), oauthJwtCertSubject.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTCertType"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTCertType"), oauthJwtCertType.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTEncryption"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTEncryption"), oauthJwtEncryption.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTEncryptionKey"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTEncryptionKey"), oauthJwtEncryptionKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTHeaders"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTHeaders"), oauthJwtHeaders.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTIssuer"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTIssuer"), oauthJwtIssuer.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTSubject"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTSubject"), oauthJwtSubject.ToString());
      }

      // Writes "3600", the int default turned into text, which matches the text
      // TemporaryTokenDuration writes from its string field.
      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthJWTValidityTime"))) {
        settings.Set(StringUtil2.StoreKey("OAuthJWTValidityTime"), oauthJwtValidityTime.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OAuthPasswordGrantMode"))) {
        settings.Set(StringUtil2.StoreKey("OAuthPasswordGrantMode"), oauthPasswordGrantMode.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("OracleNamespace"))) {
        settings.Set(StringUtil2.StoreKey("OracleNamespace"), oracleNamespace.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("Pagesize"))) {
        settings.Set(StringUtil2.StoreKey("Pagesize"), pagesize.ToString());
      }

      // Secret fields are copied into the collection as plain text, like every other setting,
      // whenever the key is absent.
      if (!settings.ContainsKey(StringUtil2.LookupKey("Password"))) {
        settings.Set(StringUtil2.StoreKey("Password"), password.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("ProjectId"))) {
        settings.Set(StringUtil2.StoreKey("ProjectId"), projectId.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("PseudoColumns"))) {
        settings.Set(StringUtil2.StoreKey("PseudoColumns"), pseudoColumns.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("QualifyColumns"))) {
        settings.Set(StringUtil2.StoreKey("QualifyColumns"), qualifyColumns.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("Region"))) {
        settings.Set(StringUtil2.StoreKey("Region"), region.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("RowScanDepth"))) {
        settings.Set(StringUtil2.StoreKey("RowScanDepth"), rowScanDepth.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("Scope"))) {
        settings.Set(StringUtil2.StoreKey("Scope"), scope.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SecretKey"))) {
        settings.Set(StringUtil2.StoreKey("SecretKey"), secretKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("ServerSideEncryption"))) {
        settings.Set(StringUtil2.StoreKey("ServerSideEncryption"), serverSideEncryption.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SharePointEdition"))) {
        settings.Set(StringUtil2.StoreKey("SharePointEdition"), sharePointEdition.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SimpleUploadLimit"))) {
        settings.Set(StringUtil2.StoreKey("SimpleUploadLimit"), simpleUploadLimit.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSEContext"))) {
        settings.Set(StringUtil2.StoreKey("SSEContext"), sseContext.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSEEnableS3BucketKeys"))) {
        settings.Set(StringUtil2.StoreKey("SSEEnableS3BucketKeys"), sseEnableS3BucketKeys.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSEKey"))) {
        settings.Set(StringUtil2.StoreKey("SSEKey"), sseKey.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSHAuthMode"))) {
        settings.Set(StringUtil2.StoreKey("SSHAuthMode"), sshAuthMode.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSHClientCert"))) {
        settings.Set(StringUtil2.StoreKey("SSHClientCert"), sshClientCert.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSHClientCertPassword"))) {
        settings.Set(StringUtil2.StoreKey("SSHClientCertPassword"), sshClientCertPassword.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSHClientCertSubject"))) {
        settings.Set(StringUtil2.StoreKey("SSHClientCertSubject"), sshClientCertSubject.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSHClientCertType"))) {
        settings.Set(StringUtil2.StoreKey("SSHClientCertType"), sshClientCertType.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSHPassword"))) {
        settings.Set(StringUtil2.StoreKey("SSHPassword"), sshPassword.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSHUser"))) {
        settings.Set(StringUtil2.StoreKey("SSHUser"), sshUser.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSLMode"))) {
        settings.Set(StringUtil2.StoreKey("SSLMode"), sslMode.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSLServerCert"))) {
        settings.Set(StringUtil2.StoreKey("SSLServerCert"), sslServerCert.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSOExchangeUrl"))) {
        settings.Set(StringUtil2.StoreKey("SSOExchangeUrl"), ssoExchangeUrl.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSOLoginURL"))) {
        settings.Set(StringUtil2.StoreKey("SSOLoginURL"), ssoLoginUrl.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("SSOProperties"))) {
        settings.Set(StringUtil2.StoreKey("SSOProperties"), ssoProperties.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("StorageBaseURL"))) {
        settings.Set(StringUtil2.StoreKey("StorageBaseURL"), storageBaseUrl.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("TemporaryTokenDuration"))) {
        settings.Set(StringUtil2.StoreKey("TemporaryTokenDuration"), temporaryTokenDuration.ToString());
      }

      // Writes "60" by default. A preset Timeout entry in the collection is left untouched, even
      // if it differs from the field.
      if (!settings.ContainsKey(StringUtil2.LookupKey("Timeout"))) {
        settings.Set(StringUtil2.StoreKey("Timeout"), timeout.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("TypeDetectionScheme"))) {
        settings.Set(StringUtil2.StoreKey("TypeDetectionScheme"), typeDetectionScheme.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("URI"))) {
        settings.Set(StringUtil2.StoreKey("URI"), uri.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("URISeparator"))) {
        settings.Set(StringUtil2.StoreKey("URISeparator"), uriSeparator.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("UseLakeFormation"))) {
        settings.Set(StringUtil2.StoreKey("UseLakeFormation"), useLakeFormation.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("User"))) {
        settings.Set(StringUtil2.StoreKey("User"), user.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("UseVirtualHosting"))) {
        settings.Set(StringUtil2.StoreKey("UseVirtualHosting"), useVirtualHosting.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("Verbosity"))) {
        settings.Set(StringUtil2.StoreKey("Verbosity"), verbosity.ToString());
      }

      if (!settings.ContainsKey(StringUtil2.LookupKey("XMLFormat"))) {
        settings.Set(StringUtil2.StoreKey("XMLFormat"), xmlFormat.ToString());
      }

      // The last key. A preset XPath entry is kept, otherwise the field's text, empty by default,
      // is written.
      if (!settings.ContainsKey(StringUtil2.LookupKey("XPath"))) {
        settings.Set(StringUtil2.StoreKey("XPath"), xPath.ToString());
      }
    }
  }
}
