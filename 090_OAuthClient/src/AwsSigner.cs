/*
 * Signs requests with AWS Signature Version 4 and converts between region aliases such as "oregon"
 * and region codes such as "us-west-2". ApplySignature is the entry point: it takes the service
 * and region from the endpoint URL, adds an x-amz-date header and asks BuildAuthorizationHeader
 * for the Authorization value. BuildAuthorizationHeader builds the canonical request hash, the
 * string to sign and the HMAC signature from the same inputs. Both the SignedHeaders list and the
 * canonical header block come from AddSigningHeaders with identical arguments, so they name the
 * same headers in the same order. RegionDomains is the shared table that region validation, alias
 * resolution and endpoint host building all read.
 */
using System;
namespace OAuthClient {
#pragma warning disable format
using MelmeTro;

using System.Collections.Generic;
#pragma warning restore format

internal class AwsSigner {
    /// <summary>
    /// Maps each lowercase region alias to the domain suffix placed after "amazonaws." in endpoint
    /// hosts; only beijing and ningxia use "com.cn". Its keys are also the complete list of names
    /// that ValidateRegion accepts.
    /// </summary>
    public static VariableDictionary<string, string> RegionDomains;

    static AwsSigner() {
        RegionDomains = new VariableDictionary<string, string>();
        RegionDomains.S("ohio", "com");
        RegionDomains.S("northernvirginia", "com");
        RegionDomains.S("northerncalifornia", "com");
        RegionDomains.S("oregon", "com");
        RegionDomains.S("capetown", "com");
        RegionDomains.S("hongkong", "com");
        RegionDomains.S("jakarta", "com");
        RegionDomains.S("mumbai", "com");
        RegionDomains.S("osaka-local", "com");
        RegionDomains.S("seoul", "com");
        RegionDomains.S("singapore", "com");
        RegionDomains.S("sydney", "com");
        RegionDomains.S("tokyo", "com");
        RegionDomains.S("central", "com");
        RegionDomains.S("frankfurt", "com");
        RegionDomains.S("ireland", "com");
        RegionDomains.S("london", "com");
        RegionDomains.S("milan", "com");
        RegionDomains.S("paris", "com");
        RegionDomains.S("stockholm", "com");
        RegionDomains.S("zurich", "com");
        RegionDomains.S("telaviv", "com");
        RegionDomains.S("bahrain", "com");
        RegionDomains.S("uae", "com");
        RegionDomains.S("saopaulo", "com");
        RegionDomains.S("govcloudeast", "com");
        RegionDomains.S("govcloudwest", "com");
        RegionDomains.S("beijing", "com.cn");
        RegionDomains.S("ningxia", "com.cn");
    }

    private AwsSigner() { } // static class


    /// <summary>
    /// Resolves an alias to its region code, validating it against RegionDomains first.
    /// </summary>
    public static string ResolveRegion(string region) { return MapRegionName(region, RegionDomains); }

    /// <summary>
    /// Validation runs before the lookup, so a name missing from domains throws instead of reaching
    /// the chain. Matching is case-insensitive because region is lowercased first, so "Oregon"
    /// gives "us-west-2". If no branch matches, the method returns an empty string.
    /// </summary>
    public static string MapRegionName(string region, VariableDictionary<string, string> domains) {
        var code = "";
        ValidateRegion(region, domains);
        region = region.ToLower();
        if (region.Equals("ohio")) {
            code = "us-east-2";
        } else if (region.Equals("northernvirginia")) {
            code = "us-east-1";
        } else if (region.Equals("northerncalifornia")) {
            code = "us-west-1";
        } else if (region.Equals("oregon")) {
            code = "us-west-2";
        } else if (region.Equals("capetown")) {
            code = "af-south-1";
        } else if (region.Equals("hongkong")) {
            code = "ap-east-1";
        } else if (region.Equals("jakarta")) {
            code = "ap-southeast-3";
        } else if (region.Equals("mumbai")) {
            code = "ap-south-1";
        } else if (region.Equals("osaka-local")) {
            code = "ap-northeast-3";
        } else if (region.Equals("seoul")) {
            code = "ap-northeast-2";
        } else if (region.Equals("singapore")) {
            code = "ap-southeast-1";
        } else if (region.Equals("sydney")) {
            code = "ap-southeast-2";
        } else if (region.Equals("tokyo")) {
            code = "ap-northeast-1";
        } else if (region.Equals("central")) {
            code = "ca-central-1";
        } else if (region.Equals("frankfurt")) {
            code = "eu-central-1";
        } else if (region.Equals("ireland")) {
            code = "eu-west-1";
        } else if (region.Equals("london")) {
            code = "eu-west-2";
        } else if (region.Equals("milan")) {
            code = "eu-south-1";
        } else if (region.Equals("paris")) {
            code = "eu-west-3";
        } else if (region.Equals("stockholm")) {
            code = "eu-north-1";
        } else if (region.Equals("zurich")) {
            code = "eu-central-2";
        } else if (region.Equals("telaviv")) {
            code = "il-central-1";
        } else if (region.Equals("bahrain")) {
            code = "me-south-1";
        } else if (region.Equals("uae")) {
            code = "me-central-1";
        } else if (region.Equals("saopaulo")) {
            code = "sa-east-1";
        } else if (region.Equals("govcloudeast")) {
            code = "us-gov-east-1";
        } else if (region.Equals("govcloudwest")) {
            code = "us-gov-west-1";
        } else if (region.Equals("beijing")) {
            code = "cn-north-1";
        } else if (region.Equals("ningxia")) {
            code = "cn-northwest-1";
        } else if (region.Equals("isolatedglobal")) {
            code = "us-iso-east-1";
        } else if (region.Equals("isolatedb")) {
            code = "us-isob-east-1";
        }
        return code;
    }

    /// <summary>
    /// Reverse of MapRegionName: takes a region code and returns its alias in uppercase, for
    /// example "eu-west-1" gives "IRELAND". When the check on region at the top succeeds, the
    /// method returns NORTHERNVIRGINIA without looking at the chain.
    /// </summary>
    public static string ToRegionAlias(string region) {
        string alias = "";
        if (StringUtil2.Tk(region)) {
            return "NORTHERNVIRGINIA";
        }
        if (region.Equals("us-east-2")) {
            alias = "ohio";
        } else if (region.Equals("external-1") || region.Equals("us-east-1")) {
            alias = "northernvirginia";
        } else if (region.Equals("us-west-1")) {
            alias = "northerncalifornia";
        } else if (region.Equals("us-west-2")) {
            alias = "oregon";
        } else if (region.Equals("af-south-1")) {
            alias = "capetown";
        } else if (region.Equals("ap-east-1")) {
            alias = "hongkong";
        } else if (region.Equals("ap-southeast-3")) {
            alias = "jakarta";
        } else if (region.Equals("ap-south-1")) {
            alias = "mumbai";
        } else if (region.Equals("ap-northeast-3")) {
            alias = "osaka-local";
        } else if (region.Equals("ap-northeast-2")) {
            alias = "seoul";
        } else if (region.Equals("ap-southeast-1")) {
            alias = "singapore";
        } else if (region.Equals("ap-southeast-2")) {
            alias = "sydney";
        } else if (region.Equals("ap-northeast-1")) {
            alias = "tokyo";
        } else if (region.Equals("ca-central-1")) {
            alias = "central";
        } else if (region.Equals("eu-central-1")) {
            alias = "frankfurt";
        } else if (region.Equals("eu-west-1")) {
            alias = "ireland";
        } else if (region.Equals("eu-west-2")) {
            alias = "london";
        } else if (region.Equals("eu-south-1")) {
            alias = "milan";
        } else if (region.Equals("eu-west-3")) {
            alias = "paris";
        } else if (region.Equals("eu-north-1")) {
            alias = "stockholm";
        } else if (region.Equals("eu-central-2")) {
            alias = "zurich";
        } else if (region.Equals("il-central-1")) {
            alias = "telaviv";
        } else if (region.Equals("me-south-1")) {
            alias = "bahrain";
        } else if (region.Equals("me-central-1")) {
            alias = "uae";
        } else if (region.Equals("sa-east-1")) {
            alias = "saopaulo";
        } else if (region.Equals("us-gov-east-1")) {
            alias = "govcloudeast";
        } else if (region.Equals("us-gov-west-1")) {
            alias = "govcloudwest";
        } else if (region.Equals("cn-north-1")) {
            alias = "beijing";
        } else if (region.Equals("cn-northwest-1")) {
            alias = "ningxia";
        }
        // A code that matches no branch returns an empty string.
        return alias.ToUpper();
    }


    /// <summary>
    /// Compares region against every key of domains without regard to case and returns quietly on
    /// the first match. Otherwise it throws a "400" exception.
    /// </summary>
    private static void ValidateRegion(string region, VariableDictionary<string, string> domains) {
        bool found = false;
        var lowered = region.ToLower();
        var known = new TextBuilder2();
        var keys = StringUtil2.jc<string, string>(domains);
        while (keys.nwb()) {
            string key = (string)keys.nwm();
            if (known.t() > 0) {
                known.nwd(",");
            }

            // The key is appended before it is compared. When nothing matches, the loop visits
            // every key, so the message lists all accepted names separated by commas.
            known.nwd(key);
            if (lowered.Equals(key.ToLower())) {
                found = true;
                break;
            }
        }

        if (!found) {
            throw LocalizedMessages.CreateException(
                "400",
                LocalizedMessages.FormatMessage(
                    "Unknown region [{0}], please select one of the following: [{1}].",
                    new object[] { region, known.ToString() }),
                System.Array.Empty<object>());
        }
    }


    /// <summary>
    /// Accepts either an alias or a code. A code is first turned into its alias, then resolved back
    /// to a code, and the domain is looked up by the alias. For example, "us-east-1" becomes
    /// "northernvirginia" and produces "us-east-1.amazonaws.com", while "ningxia" produces
    /// "cn-northwest-1.amazonaws.com.cn".
    /// </summary>
    public static string BuildEndpointHost(string region) {
        if (!RegionDomains.ContainsKey((object)region.ToLower())) {
            region = ToRegionAlias(region).ToLower();
        }

        return ResolveRegion(region) + ".amazonaws." + RegionDomains.N(region.ToLower());
    }

    /// <summary>
    /// Builds a header of the form "AWS4-HMAC-SHA256
    /// Credential=&lt;accessKey&gt;/&lt;yyyyMMdd&gt;/&lt;region&gt;/&lt;service&gt;/aws4_request,
    /// SignedHeaders=&lt;names&gt;, Signature=&lt;hex&gt;". The region and service go into the
    /// credential scope exactly as given, and the same values must be used for the string to sign
    /// and the key derivation, or the signature will not verify.
    /// </summary>
    public static string BuildAuthorizationHeader(string service, string accessKey, string secretKey, DateParser date, string region, string method, string url, string payload, HeaderCollection headers) {
        var header = new TextBuilder2();
        header.nwd("AWS4-HMAC-SHA256");
        header.nwd(" Credential=");
        header.nwd(accessKey)
        .nwd("/");
        header.nwd(BuildCredentialScope(service, date, region))
        .nwd(",");
        // The payload hash here only matters when headers already contain x-amz-content-sha256.
        // The host header that AddSigningHeaders adds does appear in this list.
        header.nwd(" SignedHeaders=")
        .nwd(BuildSignedHeaders(AddSigningHeaders(headers, url, ComputeSha256Hex(payload))));
        // The canonical request result is already a hash; the string to sign embeds it as its last
        // line.
        var canonicalHash = BuildCanonicalRequest(method, url, payload, headers);
        var stringToSign = BuildStringToSign(service, date, region, canonicalHash);
        var signature = ComputeSignature(service, secretKey, date, region, stringToSign);
        header.nwd(", Signature=")
        .nwd(signature);
        return header.ToString();
    }

    /// <summary>
    /// Returns the SHA-256 hash of the canonical request, not its text. The text is built line by
    /// line: the uppercased method, "/" plus the path, the canonical query, one "name:value" line
    /// per signing header, a blank line, the signed header list and the payload hash.
    /// </summary>
    public static string BuildCanonicalRequest(string method, string url, string payload, HeaderCollection headers) {
        TextBuilder2 request = new TextBuilder2();
        request.nwd(method.ToUpper())
        .nwd("\n");
        HttpExchange exchange = new HttpExchange();
        exchange.rc(url);
        string path = exchange.EG();

        string query = "";
        int queryStart = path.IndexOf('?');
        // The query is split off only when '?' has something after it. A URL path ending in a bare
        // '?' keeps that '?' in the path and gets an empty query line.
        if (queryStart != -1 && (queryStart + 1 < path.Length)) {
            query = BuildCanonicalQueryString(StringHelper.S(path, queryStart + 1));
            path = StringHelper.S(path, 0, queryStart);
        }

        // A single leading slash is removed and then "/" is written back, so "a/b" and "/a/b" both
        // give "/a/b", and an empty path gives "/".
        if (path.IndexOf('/') == 0) {
            path = StringHelper.S(path, 1);
        }

        request.nwd("/")
        .nwd(path)
        .nwd("\n");
        request.nwd(query)
        .nwd("\n");

        var canonicalHeaders = new TextBuilder2();
        string payloadHash = ComputeSha256Hex(payload);
        HeaderCollection signingHeaders = AddSigningHeaders(headers, url, payloadHash);
        // The headers are read in the order StringUtil2.cI returns them, the same call
        // BuildSignedHeaders uses, so the header lines and the SignedHeaders line match. Each
        // value is trimmed at both ends before it is written.
        foreach (var name in StringUtil2.cI(signingHeaders)) {
            string encodedName = UriEncode(name, true);
            var value = (string)signingHeaders.k(encodedName);
            value = value.Trim();
            canonicalHeaders.nwd(encodedName.ToLower())
            .nwd(":")
            .nwd(value)
            .nwd("\n");
        }

        // canonicalHeaders already ends with "\n", so this adds the blank line that separates the
        // headers from the signed header list.
        request.nwd(canonicalHeaders)
        .nwd("\n");
        request.nwd(BuildSignedHeaders(signingHeaders))
        .nwd("\n");
        request.nwd(payloadHash);
        return ComputeSha256Hex(request.ToString());
    }

    /// <summary>
    /// Derives the signing key through a chain of HMAC-SHA256 steps: "AWS4" plus the secret key
    /// signs the yyyyMMdd date, and that result signs the region, then the service, then
    /// "aws4_request". The final key signs stringToSign, and the result is encoded as the signature
    /// text.
    /// </summary>
    static string ComputeSignature(string service, string secretKey, DateParser date, string region, string stringToSign) {
        var serviceKey = CryptoHelper.ComputeHmacOfText(CryptoHelper.ComputeHmacOfText(CryptoHelper.ComputeHmacOfText("AWS4" + secretKey, date.nQp("yyyyMMdd"), "SHA256"), region, "SHA256"), service, "SHA256");
        var signature = CryptoHelper.ComputeHmacOfText(CryptoHelper.ComputeHmacOfText(serviceKey, "aws4_request", "SHA256"), stringToSign, "SHA256");
        return StringUtil2.wq(BinaryEncoder.Encode(StringUtil2.wY(signature), 8));
    }

    /// <summary>
    /// The credential scope, for example "&lt;yyyyMMdd&gt;/us-east-1/sts/aws4_request". It appears
    /// both in the Credential field and in the string to sign.
    /// </summary>
    public static string BuildCredentialScope(string service, DateParser date, string region) {
        return date.nQp("yyyyMMdd") + "/" + region + "/" + service + "/aws4_request";
    }

    /// <summary>
    /// Four lines: the algorithm name, the full timestamp in the same format as the x-amz-date
    /// header, the credential scope and the canonical request hash.
    /// </summary>
    public static string BuildStringToSign(string service, DateParser date, string region, string canonicalRequestHash) {
        return "AWS4-HMAC-SHA256" + "\n" + date.nQp("yyyyMMdd'T'HHmmssZ") + "\n" + BuildCredentialScope(service, date, region) + "\n" + canonicalRequestHash;
    }

    /// <summary>
    /// Lowercases each header name and joins the names with ';', for example "host;x-amz-date".
    /// </summary>
    static string BuildSignedHeaders(HeaderCollection headers) {
        var signed = new TextBuilder2();
        string[] names = StringUtil2.cI(headers);
        foreach (var name in names) {
            if (signed.t() > 0) {
                signed.nwd(";");
            }

            signed.nwd(name.ToLower());
        }

        return signed.ToString();
    }

    /// <summary>
    /// Letters, digits and '_', '-', '~' and '.' pass through unchanged. Every other character
    /// except '/' goes through StringUtil2.Ex. A slash is kept when encodeSlash is false, so "a/b"
    /// stays "a/b", and becomes "%2F" when it is true, giving "a%2Fb".
    /// </summary>
    public static string UriEncode(string value, bool encodeSlash) {
        var encoded = new TextBuilder2();
        for (int i = 0; i < value.Length; i++) {
            char ch = value[i];
            if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' &&
                 ch <= '9') || (ch == '_' || ch == '-' || ch == '~' || ch == '.')) {
                encoded.nwd(ch);
            } else if (ch == '/') {
                var target = encoded;
                string slash;
                if (!encodeSlash) {
                    slash = ch.ToString() ?? "";
                } else {
                    slash = "%2F";
                }

                target.nwd(slash);
            } else {
                encoded.nwd(StringUtil2.Ex(ch, 1, false));
            }
        }

        return encoded.ToString();
    }

    /// <summary>
    /// Returns the hash of text from the CryptoHelper.Sha256Hash pipeline, or an empty string if
    /// any step throws.
    /// </summary>
    public static string ComputeSha256Hex(string text) {
        try {
            return StringUtil2.Eb(BinaryEncoder.Encode(CryptoHelper.Sha256Hash(StringUtil2.wk(text)), 8));
        } catch (Exception) {
        }

        return "";
    }

    /// <summary>
    /// Builds the canonical query string from the pairs produced by StringUtil2.EK. A name without
    /// '=' gets an empty value. Repeated names keep all their values under one entry in names, so
    /// each name appears in names only once.
    /// </summary>
    public static string BuildCanonicalQueryString(string query) {
        var result = new TextBuilder2();
        string[] pairs = StringUtil2.EK(query, true, '&');
        var names = new ItemList<string>();
        var valuesByName = new VariableDictionary<string, ItemList<string>>();
        foreach (var pair in pairs) {
            string name, value;
            if (pair.IndexOf('=') == -1) {
                name = pair;
                value = "";
            } else {
                name = StringHelper.S(pair, 0, pair.IndexOf('='));
                value = StringHelper.S(pair, pair.IndexOf('=') + 1);
            }

            string encodedName = StringUtil2.Lu(StringUtil2.Tx(name), true);
            string encodedValue = StringUtil2.Lu(StringUtil2.Tx(value), true);
            if (valuesByName.ContainsKey((object)encodedName)) {
                valuesByName.N(encodedName).Add(encodedValue);
            } else {
                names.Add(encodedName);
                var list = new ItemList<string>();
                list.Add(encodedValue);
                valuesByName.S(encodedName, list);
            }
        }

        // The name list, and each value list that has more than one entry, are passed to
        // StringUtil2.uV with OrdinalComparer. OrdinalComparer compares by character code, so "B"
        // comes before "a".
        StringUtil2.uV<string>(names, new AwsSigner.OrdinalComparer());
        bool appended = false;
        for (int index = 0; index < names.yC(); index++) {
            string key = names.bf(index);
            var values = valuesByName.N(key);
            if (values.yC() > 1) {
                StringUtil2.uV<string>(values, new AwsSigner.OrdinalComparer());
            }

            using (var enumerator = values.a()) {
                while (enumerator.MoveNext()) {
                    string item = enumerator.Current;
                    // Each value becomes its own "key=value" pair. The appended flag puts '&'
                    // before every pair except the first, so "a=0&a=1" keeps both values of a.
                    result.nwd(appended ? "&" : "")
                    .nwd(key)
                    .nwd("=")
                    .nwd(item);
                    appended = true;
                }
            }
        }

        return result.ToString();
    }

    /// <summary>
    /// Returns the result of headers.Clone() with host set, and with x-amz-content-sha256 replaced
    /// by payloadHash only if the caller's headers already had that name. Any exception while the
    /// URL is read is rethrown wrapped in TimeParseException.
    /// </summary>
    static HeaderCollection AddSigningHeaders(HeaderCollection headers, string url, string payloadHash) {
        var signingHeaders = (HeaderCollection)headers.Clone();
        try {
            var uri = new UriInfo(url);
            string host = uri.Host();
            // One branch uses the host name and appends ":port" when the port is not the default.
            // The other uses the authority and removes a default ":port" suffix from it.
            if (!StringUtil2.Tk(host)) {
                if (!uri.IsDefaultPort()) {
                    host = host + ":" + uri.Port();
                }
            } else {
                host = uri.Authority();
                if (uri.IsDefaultPort()) {
                    host = StringUtil2.JE(host, ":" + uri.Port(), "");
                }
            }

            signingHeaders.t("host", host);
        } catch (Exception ex) {
            throw new TimeParseException(ex);
        }

        if (headers.ContainsKey((object)"x-amz-content-sha256")) {
            signingHeaders.t("x-amz-content-sha256", payloadHash);
        }

        return signingHeaders;
    }

    /// <summary>
    /// Signs only when both keys pass the checks below. It adds an x-amz-date header, takes service
    /// and region from the host, sets the Authorization value, and then copies every entry in
    /// headers onto settings.
    /// </summary>
    public static void ApplySignature(HttpRequestSettings settings, string accessKey, string secretKey, string url, string method, string payload) {
        if (!StringUtil2.Tk(accessKey) && !StringUtil2.Tk(secretKey)) {
            var date = DateParser.D();
            var headers = new HeaderCollection();
            headers.t("x-amz-date", date.nQp("yyyyMMdd'T'HHmmssZ"));
            int hostStart = 0;
            // hostStart is the length of the scheme prefix, so the substring below starts at the
            // host. Any scheme other than http or https is rejected.
            if (url.StartsWith("https://")) {
                hostStart = 8;
            } else if (url.StartsWith("http://")) {
                hostStart = 7;
            } else {
                throw new MelmeTro.MIRORELException(
                    "AmazonUtils",
                    "If access key and secret key are set, you must set URI to a valid AWS Service Endpoint. http(s)://<service name>.<region name>.amazonaws.com(/<endpoint>)");
            }

            // Everything from the first '/' after the host onward is dropped, leaving only the
            // host part.
            string hostPart = StringHelper.S(url, hostStart);
            int pathStart = hostPart.IndexOf('/');
            if (pathStart != -1) {
                hostPart = StringHelper.S(hostPart, 0, pathStart);
            }

            string[] labels = StringUtil2.LN(hostPart, ".");
            if (labels.Length < 4) {
                throw new MelmeTro.MIRORELException(
                    "AmazonUtils",
                    "If access key and secret key are set, you must set URI to a valid AWS Service Endpoint. http(s)://<service name>.<region name>.amazonaws.com(/<endpoint>)");
            }

            string service, region;
            // With labels [sts, us-east-1, amazonaws, com], the second-to-last label is
            // "amazonaws", so service is "sts" and region is "us-east-1". With [sts, cn-north-1,
            // amazonaws, com, cn], the second branch gives the same pair.
            if (labels[labels.Length - 2].Equals("amazonaws")) {
                service = labels[labels.Length - 4];
                region = labels[labels.Length - 3];
            } else if (labels.Length >= 5 && labels[labels.Length - 3].Equals("amazonaws")) {
                service = labels[labels.Length - 5];
                region = labels[labels.Length - 4];
            } else {
                throw new MelmeTro.MIRORELException(
                    "AmazonUtils",
                    "Could not discover AWS region from the URL domain. Must end in either amazonaws.com or amazonaws.com.cn.");
            }

            settings.SetAuthorization(BuildAuthorizationHeader(service, accessKey, secretKey, date, region, method, url, payload, headers));
            var names = headers.E();
            while (names.nwb()) {
                string name = (string)names.nwm();
                settings.SetHeader(name, (string)headers.k(name));
            }
        }
    }

    /// <summary>
    /// Orders strings by ordinal char code, not by culture rules, as the canonical query ordering
    /// needs.
    /// </summary>
    sealed class OrdinalComparer : IComparer<string> {
        public int Compare(string x, string y) {
            return string.CompareOrdinal(x, y);
        }
    }
}
}
