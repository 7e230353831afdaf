/*
 * Maps storage region names to cloud object storage hosts, and builds and signs S3-style request
 * URLs for them. The static constructor fills one HeaderCollection, mapping each region name and
 * its variants to a shared host prefix. BuildUrl uses a region containing a dot as the host
 * directly. Otherwise it asks ResolveHost, which adds the appdomain.cloud suffix to the mapped
 * prefix. SignRequest stamps the request with the current time and then derives the Authorization
 * header from the headers already on the settings.
 */
using OAuthClient;

namespace OAuthClient
{
using System;

/// <summary>
/// Holds no instance state; every member is static.
/// </summary>
internal class StorageEndpoints{

  /// <summary>
  /// Keys are region names as callers pass them; values are host prefixes without the shared domain
  /// suffix, which ResolveHost appends.
  /// </summary>
  static HeaderCollection regionHosts;
  
  /// <summary>
  /// Runs once, before any static member is first used, so lookups always see the complete table.
  /// </summary>
  static StorageEndpoints(){
    // Each location adds six keys: the bare name plus the -cold, -flex, -smart, -vault and
    // -standard forms, all with one value.
    regionHosts = new HeaderCollection();

    // Plain us and its us-geo forms all share s3.us, so ResolveHost("us-geo-vault") gives
    // "s3.us.cloud-object-storage.appdomain.cloud".
    regionHosts.t("us", "s3.us");
    regionHosts.t("us-standard", "s3.us");
    regionHosts.t("us-cold", "s3.us");
    regionHosts.t("us-flex", "s3.us");
    regionHosts.t("us-smart", "s3.us");
    regionHosts.t("us-vault", "s3.us");
    regionHosts.t("us-geo", "s3.us");
    regionHosts.t("us-geo-cold", "s3.us");
    regionHosts.t("us-geo-flex", "s3.us");
    regionHosts.t("us-geo-smart", "s3.us");
    regionHosts.t("us-geo-vault", "s3.us");
    regionHosts.t("us-geo-standard", "s3.us");
    // Dallas has two spellings, us-dallas-* and dal-us-geo-*, and both name s3.dal.us.
    regionHosts.t("us-dallas", "s3.dal.us");
    regionHosts.t("us-dallas-cold", "s3.dal.us");
    regionHosts.t("us-dallas-flex", "s3.dal.us");
    regionHosts.t("us-dallas-smart", "s3.dal.us");
    regionHosts.t("us-dallas-vault", "s3.dal.us");
    regionHosts.t("us-dallas-standard", "s3.dal.us");
    regionHosts.t("dal-us-geo", "s3.dal.us");
    regionHosts.t("dal-us-geo-cold", "s3.dal.us");
    regionHosts.t("dal-us-geo-flex", "s3.dal.us");
    regionHosts.t("dal-us-geo-smart", "s3.dal.us");
    regionHosts.t("dal-us-geo-vault", "s3.dal.us");
    regionHosts.t("dal-us-geo-standard", "s3.dal.us");
    // San Jose follows the same pattern: us-sanjose-* and sjc-us-geo-* map to s3.sjc.us, which is
    // a different host from sjc04 further down.
    regionHosts.t("us-sanjose", "s3.sjc.us");
    regionHosts.t("us-sanjose-cold", "s3.sjc.us");
    regionHosts.t("us-sanjose-flex", "s3.sjc.us");
    regionHosts.t("us-sanjose-smart", "s3.sjc.us");
    regionHosts.t("us-sanjose-vault", "s3.sjc.us");
    regionHosts.t("us-sanjose-standard", "s3.sjc.us");
    regionHosts.t("sjc-us-geo", "s3.sjc.us");
    regionHosts.t("sjc-us-geo-cold", "s3.sjc.us");
    regionHosts.t("sjc-us-geo-flex", "s3.sjc.us");
    regionHosts.t("sjc-us-geo-smart", "s3.sjc.us");
    regionHosts.t("sjc-us-geo-vault", "s3.sjc.us");
    regionHosts.t("sjc-us-geo-standard", "s3.sjc.us");
    // Washington: us-washington-* and wdc-us-geo-* both map to s3.wdc.us.
    regionHosts.t("us-washington", "s3.wdc.us");
    regionHosts.t("us-washington-cold", "s3.wdc.us");
    regionHosts.t("us-washington-flex", "s3.wdc.us");
    regionHosts.t("us-washington-smart", "s3.wdc.us");
    regionHosts.t("us-washington-vault", "s3.wdc.us");
    regionHosts.t("us-washington-standard", "s3.wdc.us");
    regionHosts.t("wdc-us-geo", "s3.wdc.us");
    regionHosts.t("wdc-us-geo-cold", "s3.wdc.us");
    regionHosts.t("wdc-us-geo-flex", "s3.wdc.us");
    regionHosts.t("wdc-us-geo-smart", "s3.wdc.us");
    regionHosts.t("wdc-us-geo-vault", "s3.wdc.us");
    regionHosts.t("wdc-us-geo-standard", "s3.wdc.us");
    // us-south and us-east have no geo alias, and their host prefix repeats the region name after
    // "s3.".
    regionHosts.t("us-south", "s3.us-south");
    regionHosts.t("us-south-cold", "s3.us-south");
    regionHosts.t("us-south-flex", "s3.us-south");
    regionHosts.t("us-south-smart", "s3.us-south");
    regionHosts.t("us-south-vault", "s3.us-south");
    regionHosts.t("us-south-standard", "s3.us-south");
    regionHosts.t("us-east", "s3.us-east");
    regionHosts.t("us-east-standard", "s3.us-east");
    regionHosts.t("us-east-cold", "s3.us-east");
    regionHosts.t("us-east-flex", "s3.us-east");
    regionHosts.t("us-east-smart", "s3.us-east");
    regionHosts.t("us-east-vault", "s3.us-east");
    // Plain eu and its eu-geo forms share s3.eu.
    regionHosts.t("eu", "s3.eu");
    regionHosts.t("eu-cold", "s3.eu");
    regionHosts.t("eu-flex", "s3.eu");
    regionHosts.t("eu-smart", "s3.eu");
    regionHosts.t("eu-vault", "s3.eu");
    regionHosts.t("eu-standard", "s3.eu");
    regionHosts.t("eu-geo", "s3.eu");
    regionHosts.t("eu-geo-cold", "s3.eu");
    regionHosts.t("eu-geo-flex", "s3.eu");
    regionHosts.t("eu-geo-smart", "s3.eu");
    regionHosts.t("eu-geo-vault", "s3.eu");
    regionHosts.t("eu-geo-standard", "s3.eu");
    // Amsterdam is reached as eu-amsterdam-* or ams-eu-geo-*, both giving s3.ams.eu; ams03 below
    // is a separate key with its own host.
    regionHosts.t("eu-amsterdam", "s3.ams.eu");
    regionHosts.t("eu-amsterdam-cold", "s3.ams.eu");
    regionHosts.t("eu-amsterdam-flex", "s3.ams.eu");
    regionHosts.t("eu-amsterdam-smart", "s3.ams.eu");
    regionHosts.t("eu-amsterdam-vault", "s3.ams.eu");
    regionHosts.t("eu-amsterdam-standard", "s3.ams.eu");
    regionHosts.t("ams-eu-geo", "s3.ams.eu");
    regionHosts.t("ams-eu-geo-cold", "s3.ams.eu");
    regionHosts.t("ams-eu-geo-flex", "s3.ams.eu");
    regionHosts.t("ams-eu-geo-smart", "s3.ams.eu");
    regionHosts.t("ams-eu-geo-vault", "s3.ams.eu");
    regionHosts.t("ams-eu-geo-standard", "s3.ams.eu");
    // Frankfurt: eu-frankfurt-* and fra-eu-geo-* map to s3.fra.eu.
    regionHosts.t("eu-frankfurt", "s3.fra.eu");
    regionHosts.t("eu-frankfurt-cold", "s3.fra.eu");
    regionHosts.t("eu-frankfurt-flex", "s3.fra.eu");
    regionHosts.t("eu-frankfurt-smart", "s3.fra.eu");
    regionHosts.t("eu-frankfurt-vault", "s3.fra.eu");
    regionHosts.t("eu-frankfurt-standard", "s3.fra.eu");
    regionHosts.t("fra-eu-geo", "s3.fra.eu");
    regionHosts.t("fra-eu-geo-cold", "s3.fra.eu");
    regionHosts.t("fra-eu-geo-flex", "s3.fra.eu");
    regionHosts.t("fra-eu-geo-smart", "s3.fra.eu");
    regionHosts.t("fra-eu-geo-vault", "s3.fra.eu");
    regionHosts.t("fra-eu-geo-standard", "s3.fra.eu");
    // Milan: eu-milan-* and mil-eu-geo-* map to s3.mil.eu, which is distinct from mil01 further
    // down.
    regionHosts.t("eu-milan", "s3.mil.eu");
    regionHosts.t("eu-milan-cold", "s3.mil.eu");
    regionHosts.t("eu-milan-flex", "s3.mil.eu");
    regionHosts.t("eu-milan-smart", "s3.mil.eu");
    regionHosts.t("eu-milan-vault", "s3.mil.eu");
    regionHosts.t("eu-milan-standard", "s3.mil.eu");
    regionHosts.t("mil-eu-geo", "s3.mil.eu");
    regionHosts.t("mil-eu-geo-cold", "s3.mil.eu");
    regionHosts.t("mil-eu-geo-flex", "s3.mil.eu");
    regionHosts.t("mil-eu-geo-smart", "s3.mil.eu");
    regionHosts.t("mil-eu-geo-vault", "s3.mil.eu");
    regionHosts.t("mil-eu-geo-standard", "s3.mil.eu");
    // eu-es and eu-gb map to hosts named after themselves.
    regionHosts.t("eu-es", "s3.eu-es");
    regionHosts.t("eu-es-cold", "s3.eu-es");
    regionHosts.t("eu-es-flex", "s3.eu-es");
    regionHosts.t("eu-es-smart", "s3.eu-es");
    regionHosts.t("eu-es-vault", "s3.eu-es");
    regionHosts.t("eu-es-standard", "s3.eu-es");
    regionHosts.t("eu-gb", "s3.eu-gb");
    regionHosts.t("eu-gb-cold", "s3.eu-gb");
    regionHosts.t("eu-gb-flex", "s3.eu-gb");
    regionHosts.t("eu-gb-smart", "s3.eu-gb");
    regionHosts.t("eu-gb-vault", "s3.eu-gb");
    regionHosts.t("eu-gb-standard", "s3.eu-gb");
    // eu-germany-* is an alias of eu-de-*: both yield s3.eu-de, so the two names build identical
    // URLs.
    regionHosts.t("eu-germany", "s3.eu-de");
    regionHosts.t("eu-germany-cold", "s3.eu-de");
    regionHosts.t("eu-germany-flex", "s3.eu-de");
    regionHosts.t("eu-germany-smart", "s3.eu-de");
    regionHosts.t("eu-germany-vault", "s3.eu-de");
    regionHosts.t("eu-germany-standard", "s3.eu-de");
    regionHosts.t("eu-de", "s3.eu-de");
    regionHosts.t("eu-de-cold", "s3.eu-de");
    regionHosts.t("eu-de-flex", "s3.eu-de");
    regionHosts.t("eu-de-smart", "s3.eu-de");
    regionHosts.t("eu-de-vault", "s3.eu-de");
    regionHosts.t("eu-de-standard", "s3.eu-de");
    // Plain ap and the ap-geo forms share s3.ap.
    regionHosts.t("ap", "s3.ap");
    regionHosts.t("ap-cold", "s3.ap");
    regionHosts.t("ap-flex", "s3.ap");
    regionHosts.t("ap-smart", "s3.ap");
    regionHosts.t("ap-vault", "s3.ap");
    regionHosts.t("ap-standard", "s3.ap");
    regionHosts.t("ap-geo", "s3.ap");
    regionHosts.t("ap-geo-cold", "s3.ap");
    regionHosts.t("ap-geo-flex", "s3.ap");
    regionHosts.t("ap-geo-smart", "s3.ap");
    regionHosts.t("ap-geo-vault", "s3.ap");
    regionHosts.t("ap-geo-standard", "s3.ap");
    // Tokyo: ap-tokyo-* and tok-ap-geo-* give s3.tok.ap, which differs from the s3.jp-tok host of
    // ap-japan and jp-tok.
    regionHosts.t("ap-tokyo", "s3.tok.ap");
    regionHosts.t("ap-tokyo-cold", "s3.tok.ap");
    regionHosts.t("ap-tokyo-flex", "s3.tok.ap");
    regionHosts.t("ap-tokyo-smart", "s3.tok.ap");
    regionHosts.t("ap-tokyo-vault", "s3.tok.ap");
    regionHosts.t("ap-tokyo-standard", "s3.tok.ap");
    regionHosts.t("tok-ap-geo", "s3.tok.ap");
    regionHosts.t("tok-ap-geo-cold", "s3.tok.ap");
    regionHosts.t("tok-ap-geo-flex", "s3.tok.ap");
    regionHosts.t("tok-ap-geo-smart", "s3.tok.ap");
    regionHosts.t("tok-ap-geo-vault", "s3.tok.ap");
    regionHosts.t("tok-ap-geo-standard", "s3.tok.ap");
    // Seoul: ap-seoul-* and seo-ap-geo-* give s3.seo.ap, while seo01 has its own host.
    regionHosts.t("ap-seoul", "s3.seo.ap");
    regionHosts.t("ap-seoul-cold", "s3.seo.ap");
    regionHosts.t("ap-seoul-flex", "s3.seo.ap");
    regionHosts.t("ap-seoul-smart", "s3.seo.ap");
    regionHosts.t("ap-seoul-vault", "s3.seo.ap");
    regionHosts.t("ap-seoul-standard", "s3.seo.ap");
    regionHosts.t("seo-ap-geo", "s3.seo.ap");
    regionHosts.t("seo-ap-geo-cold", "s3.seo.ap");
    regionHosts.t("seo-ap-geo-flex", "s3.seo.ap");
    regionHosts.t("seo-ap-geo-smart", "s3.seo.ap");
    regionHosts.t("seo-ap-geo-vault", "s3.seo.ap");
    regionHosts.t("seo-ap-geo-standard", "s3.seo.ap");
    // Hong Kong: ap-hongkong-* and hkg-ap-geo-* give s3.hkg.ap, while hkg02 has its own host.
    regionHosts.t("ap-hongkong", "s3.hkg.ap");
    regionHosts.t("ap-hongkong-cold", "s3.hkg.ap");
    regionHosts.t("ap-hongkong-flex", "s3.hkg.ap");
    regionHosts.t("ap-hongkong-smart", "s3.hkg.ap");
    regionHosts.t("ap-hongkong-vault", "s3.hkg.ap");
    regionHosts.t("ap-hongkong-standard", "s3.hkg.ap");
    regionHosts.t("hkg-ap-geo", "s3.hkg.ap");
    regionHosts.t("hkg-ap-geo-cold", "s3.hkg.ap");
    regionHosts.t("hkg-ap-geo-flex", "s3.hkg.ap");
    regionHosts.t("hkg-ap-geo-smart", "s3.hkg.ap");
    regionHosts.t("hkg-ap-geo-vault", "s3.hkg.ap");
    regionHosts.t("hkg-ap-geo-standard", "s3.hkg.ap");
    // ap-japan-* is an alias of jp-tok-*, both mapping to s3.jp-tok, while jp-osa has its own
    // host.
    regionHosts.t("ap-japan", "s3.jp-tok");
    regionHosts.t("ap-japan-cold", "s3.jp-tok");
    regionHosts.t("ap-japan-flex", "s3.jp-tok");
    regionHosts.t("ap-japan-smart", "s3.jp-tok");
    regionHosts.t("ap-japan-vault", "s3.jp-tok");
    regionHosts.t("ap-japan-standard", "s3.jp-tok");
    regionHosts.t("jp-osa", "s3.jp-osa");
    regionHosts.t("jp-osa-cold", "s3.jp-osa");
    regionHosts.t("jp-osa-flex", "s3.jp-osa");
    regionHosts.t("jp-osa-smart", "s3.jp-osa");
    regionHosts.t("jp-osa-vault", "s3.jp-osa");
    regionHosts.t("jp-osa-standard", "s3.jp-osa");
    regionHosts.t("jp-tok", "s3.jp-tok");
    regionHosts.t("jp-tok-cold", "s3.jp-tok");
    regionHosts.t("jp-tok-flex", "s3.jp-tok");
    regionHosts.t("jp-tok-smart", "s3.jp-tok");
    regionHosts.t("jp-tok-vault", "s3.jp-tok");
    regionHosts.t("jp-tok-standard", "s3.jp-tok");
    // ap-sydney-* is an alias of au-syd-*, both mapping to s3.au-syd.
    regionHosts.t("ap-sydney", "s3.au-syd");
    regionHosts.t("ap-sydney-cold", "s3.au-syd");
    regionHosts.t("ap-sydney-flex", "s3.au-syd");
    regionHosts.t("ap-sydney-smart", "s3.au-syd");
    regionHosts.t("ap-sydney-vault", "s3.au-syd");
    regionHosts.t("ap-sydney-standard", "s3.au-syd");
    regionHosts.t("au-syd", "s3.au-syd");
    regionHosts.t("au-syd-cold", "s3.au-syd");
    regionHosts.t("au-syd-flex", "s3.au-syd");
    regionHosts.t("au-syd-smart", "s3.au-syd");
    regionHosts.t("au-syd-vault", "s3.au-syd");
    regionHosts.t("au-syd-standard", "s3.au-syd");
    // Single-site names from here to sjc04 map to "s3." plus the bare name, so "osl01-flex" gives
    // "s3.osl01".
    regionHosts.t("ams03", "s3.ams03");
    regionHosts.t("ams03-cold", "s3.ams03");
    regionHosts.t("ams03-flex", "s3.ams03");
    regionHosts.t("ams03-smart", "s3.ams03");
    regionHosts.t("ams03-vault", "s3.ams03");
    regionHosts.t("ams03-standard", "s3.ams03");
    regionHosts.t("che01", "s3.che01");
    regionHosts.t("che01-cold", "s3.che01");
    regionHosts.t("che01-flex", "s3.che01");
    regionHosts.t("che01-smart", "s3.che01");
    regionHosts.t("che01-vault", "s3.che01");
    regionHosts.t("che01-standard", "s3.che01");
    regionHosts.t("hkg02", "s3.hkg02");
    regionHosts.t("hkg02-cold", "s3.hkg02");
    regionHosts.t("hkg02-flex", "s3.hkg02");
    regionHosts.t("hkg02-smart", "s3.hkg02");
    regionHosts.t("hkg02-vault", "s3.hkg02");
    regionHosts.t("hkg02-standard", "s3.hkg02");
    regionHosts.t("mel01", "s3.mel01");
    regionHosts.t("mel01-cold", "s3.mel01");
    regionHosts.t("mel01-flex", "s3.mel01");
    regionHosts.t("mel01-smart", "s3.mel01");
    regionHosts.t("mel01-vault", "s3.mel01");
    regionHosts.t("mel01-standard", "s3.mel01");
    regionHosts.t("osl01", "s3.osl01");
    regionHosts.t("osl01-cold", "s3.osl01");
    regionHosts.t("osl01-flex", "s3.osl01");
    regionHosts.t("osl01-smart", "s3.osl01");
    regionHosts.t("osl01-vault", "s3.osl01");
    regionHosts.t("osl01-standard", "s3.osl01");
    regionHosts.t("sao01", "s3.sao01");
    regionHosts.t("sao01-cold", "s3.sao01");
    regionHosts.t("sao01-flex", "s3.sao01");
    regionHosts.t("sao01-smart", "s3.sao01");
    regionHosts.t("sao01-vault", "s3.sao01");
    regionHosts.t("sao01-standard", "s3.sao01");
    regionHosts.t("tor01", "s3.tor01");
    regionHosts.t("tor01-cold", "s3.tor01");
    regionHosts.t("tor01-flex", "s3.tor01");
    regionHosts.t("tor01-smart", "s3.tor01");
    regionHosts.t("tor01-vault", "s3.tor01");
    regionHosts.t("tor01-standard", "s3.tor01");
    regionHosts.t("seo01", "s3.seo01");
    regionHosts.t("seo01-cold", "s3.seo01");
    regionHosts.t("seo01-flex", "s3.seo01");
    regionHosts.t("seo01-smart", "s3.seo01");
    regionHosts.t("seo01-vault", "s3.seo01");
    regionHosts.t("seo01-standard", "s3.seo01");
    regionHosts.t("sng01", "s3.sng01");
    regionHosts.t("sng01-cold", "s3.sng01");
    regionHosts.t("sng01-flex", "s3.sng01");
    regionHosts.t("sng01-smart", "s3.sng01");
    regionHosts.t("sng01-vault", "s3.sng01");
    regionHosts.t("sng01-standard", "s3.sng01");
    regionHosts.t("mon01", "s3.mon01");
    regionHosts.t("mon01-cold", "s3.mon01");
    regionHosts.t("mon01-flex", "s3.mon01");
    regionHosts.t("mon01-smart", "s3.mon01");
    regionHosts.t("mon01-vault", "s3.mon01");
    regionHosts.t("mon01-standard", "s3.mon01");
    regionHosts.t("mex01", "s3.mex01");
    regionHosts.t("mex01-cold", "s3.mex01");
    regionHosts.t("mex01-flex", "s3.mex01");
    regionHosts.t("mex01-smart", "s3.mex01");
    regionHosts.t("mex01-vault", "s3.mex01");
    regionHosts.t("mex01-standard", "s3.mex01");
    regionHosts.t("mil01", "s3.mil01");
    regionHosts.t("mil01-cold", "s3.mil01");
    regionHosts.t("mil01-flex", "s3.mil01");
    regionHosts.t("mil01-smart", "s3.mil01");
    regionHosts.t("mil01-vault", "s3.mil01");
    regionHosts.t("mil01-standard", "s3.mil01");
    regionHosts.t("par01", "s3.par01");
    regionHosts.t("par01-cold", "s3.par01");
    regionHosts.t("par01-flex", "s3.par01");
    regionHosts.t("par01-smart", "s3.par01");
    regionHosts.t("par01-vault", "s3.par01");
    regionHosts.t("par01-standard", "s3.par01");
    regionHosts.t("sjc04", "s3.sjc04");
    regionHosts.t("sjc04-cold", "s3.sjc04");
    regionHosts.t("sjc04-flex", "s3.sjc04");
    regionHosts.t("sjc04-smart", "s3.sjc04");
    regionHosts.t("sjc04-vault", "s3.sjc04");
    regionHosts.t("sjc04-standard", "s3.sjc04");
    // ca-tor and br-sao follow the same self-named pattern.
    regionHosts.t("ca-tor", "s3.ca-tor");
    regionHosts.t("ca-tor-cold", "s3.ca-tor");
    regionHosts.t("ca-tor-flex", "s3.ca-tor");
    regionHosts.t("ca-tor-smart", "s3.ca-tor");
    regionHosts.t("ca-tor-vault", "s3.ca-tor");
    regionHosts.t("ca-tor-standard", "s3.ca-tor");
    regionHosts.t("br-sao", "s3.br-sao");
    regionHosts.t("br-sao-cold", "s3.br-sao");
    regionHosts.t("br-sao-flex", "s3.br-sao");
    regionHosts.t("br-sao-smart", "s3.br-sao");
    regionHosts.t("br-sao-vault", "s3.br-sao");
    regionHosts.t("br-sao-standard", "s3.br-sao");
  }

  public static string BuildUrl(string region, string bucket, string objectKey, string query){
    // An empty region is rejected with a 500 error before any lookup.
    if(StringUtil2.Tk(region)){throw ErrorMessageProvider.Create("500","A region could not be resolved for this bucket.");}
    // A dotted value is taken as the full host and never reaches the table; a dotless value is
    // treated as a region key.
    string host = region.IndexOf('.') == -1?ResolveHost(region):region;
    string baseUrl = "https://"+host;
    if(!StringUtil2.Tk(bucket))
      bucket = "/"+bucket;  
    else
      bucket = "";
    // Bucket "photos" and key "docs/a.txt" give the path "/photos/docs/a.txt".
    string path = bucket+"/"+objectKey;
    return baseUrl + path + query;
  }

  /// <summary>
  /// Looks the region up as given and appends the shared domain; a null lookup result is returned
  /// as null, without the suffix.
  /// </summary>
  internal static string ResolveHost(string region){
    string host = (string)regionHosts.k(region);
    // "eu-de-vault", for example, maps to "s3.eu-de" and becomes
    // "s3.eu-de.cloud-object-storage.appdomain.cloud".
    if(host != null) host = host + ".cloud-object-storage.appdomain.cloud";
    return host;
  }

  /// <summary>
  /// Adds the x-amz-date header and then the Authorization header to settings; any header added
  /// afterwards is not among the headers passed to the signer.
  /// </summary>
  public static void SignRequest(HttpRequestSettings settings, string resource, string accessKey, string secretKey, string region){
    // One timestamp is taken and used for both the x-amz-date header and the signature, so the two
    // always agree.
    DateParser now = DateParser.D();
    // This header has to be set before the signature is built, because GetHeaders() is read inside
    // that call and the header must be among them.
    settings.SetHeader("x-amz-date", now.nQp("yyyyMMdd'T'HHmmssZ"));
    // Signing uses service "s3", method "get", the given resource and region, an empty string
    // argument, and all headers currently on the settings.
    settings.SetAuthorization(AwsSigner.BuildAuthorizationHeader("s3", accessKey, secretKey, now, region, "get", resource, "", settings.GetHeaders()));
  }
}


}
