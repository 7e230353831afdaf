/*
 * Percent-escapes each path segment and each query value of an http or https URL, and returns any
 * other string unchanged. The scheme and host are copied as they are, query keys are not escaped,
 * and for localhost the port is always written out.
 */
using System;
using System.Linq;

namespace MyKernel.BI.BI.Helper;

public static class URIHelper
{
    public static string EncoderUri(string uriAEncoder)
    {
        if (!IsURL(uriAEncoder))
        {
            return uriAEncoder;
        }

        var uri = new Uri(uriAEncoder);
        var uriEncodee = uri.Scheme + Uri.SchemeDelimiter;
        // The host text is cut from the input using the parsed host's length, so its original
        // casing is kept.
        var host = uriAEncoder.Substring(uriEncodee.Length, uri.Host.Length);
        uriEncodee += host;
        var offset = uriEncodee.Length;
        var port = uri.Port;
        if(host == "localhost")
        {
            uriEncodee += @":" + port.ToString();
            if (offset < uriAEncoder.Length && uriAEncoder[offset] == ':')
            {
                offset++;
                while (offset < uriAEncoder.Length && char.IsDigit(uriAEncoder[offset]))
                {
                    offset++;
                }
            }
        }

        // Everything after the scheme, the host and a localhost port; any other port left in the
        // input stays in the first path segment.
        var path = uriAEncoder.Substring(offset, uriAEncoder.Length - offset);
        var querys = string.Empty;
        if (path.Contains("?", StringComparison.OrdinalIgnoreCase))
        {
            querys = path.Split("?")[1];
            path = path.Split("?")[0];
        }
        // Skip(1) drops the empty text before the leading slash, so an empty path adds no segment.
        var segments = path.Split("/").Skip(1).ToArray();
        foreach (var segment in segments)
        {
            uriEncodee += "/" + Uri.EscapeDataString(segment);
        }
        if (!string.IsNullOrEmpty(querys))
        {
            var qvquerys = querys.Split("&");
            uriEncodee += "?";
            foreach (var query in qvquerys)
            {
                var valuePair = query.Split("=");
                // A query part without exactly one "=" is dropped.
                if (valuePair.Length == 2)
                {
                    uriEncodee += valuePair[0] + "=" + Uri.EscapeDataString(valuePair[1]) + "&";
                }
            }
            // Removes the trailing "&", or the bare "?" if every pair was dropped.
            uriEncodee = uriEncodee.Substring(0, uriEncodee.Length - 1);
        }
        return uriEncodee;
    }

    public static bool IsURL(string uri)
    {
        // Only absolute URIs with an http or https scheme count as URLs.
        if (Uri.TryCreate(uri, UriKind.Absolute, out Uri uriResult)
           && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
        {
            return true;
        }

        return false;
    }
}
