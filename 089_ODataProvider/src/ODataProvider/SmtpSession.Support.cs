// What DigestAuthenticator.cs's SmtpSession calls besides its base, like 090's SmtpSupport/MailSupport (088's
// MailSession): SmtpListener (the owner's events), Recipient, RecipientList (the recipients as headers),
// the header folding of the charset codec, the header parser, the Message-ID and Date, SMTP's dot doubling and XOAUTH2.
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ODataProvider {
    // 090's SmtpListener: the events of SmtpSession, which its owner implements (from SmtpSession's calls)
    internal interface SmtpListener {
        // the connection's line (host, port, text)
        void Uh(string host, int port, string text);
        // a transfer starts
        void Lw(int direction);
        // bytes sent: direction, bytes so far, percent done, the bytes
        void rc(int direction, long transferred, int percent, byte[] data);
        // a transfer ends
        void Ls(int direction);
        // a coded message
        void bx(int code, string text);
        // a line sent (0), received (1), or a status (2)
        void bs(int level, string message);
        // a line of the server's EXPN reply
        void LT(string message);
    }

    // 090's Recipient: a recipient of a message: name, address, RCPT TO options and rank (0 To, 1 Cc, 2 Bcc)
    internal sealed class Recipient {
        internal string name, address, options;
        internal int rank;

        public Recipient() : this("", "", "", 0) { }

        public Recipient(string name, string address, string options, int rank) { this.name = name; this.address = address; this.options = options; this.rank = rank; }

        public int GetRank() { return rank; }

        public string GetAddress() { return address; }

        public string GetComment() { return options; }
    }

    internal static class RecipientList {
        // 090's HeaderStore.F: the recipients of a rank replaced by the addresses of a header value ("Name <addr>, addr")
        public static void W(IList recipients, string value, int rank) {
            for (int n = recipients.Count - 1; n >= 0; n--) {
                if (((Recipient)recipients[n]).rank == rank) recipients.RemoveAt(n);
            }
            foreach (Match m in Regex.Matches(value ?? "", @"(?:""[^""]*""|[^,""])+")) {
                string item = m.Value.Trim();
                if (item.Length == 0) continue;
                int open = item.LastIndexOf('<');
                int close = item.LastIndexOf('>');
                if (open >= 0 && close > open) recipients.Add(new Recipient(item.Substring(0, open).Trim().Trim('"'), item.Substring(open + 1, close - open - 1).Trim(), "", rank));
                else recipients.Add(new Recipient("", item, "", rank));
            }
        }

        // 090's HeaderStore.S: the recipients of a rank as a header value ("Name" <address> or the address, comma-separated)
        public static string R(IList recipients, int rank) {
            StringBuilder sb = new StringBuilder();
            foreach (object item in recipients) {
                Recipient r = item as Recipient;
                if (r == null || r.rank != rank || r.address.Length == 0) continue;
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(r.name.Length > 0 ? "\"" + r.name + "\" <" + r.address + ">" : r.address);
            }
            return sb.ToString();
        }
    }

    internal sealed partial class TextCharset {
        // 088's TextCodec.g (GetCharset): the charset set, "" for none
        public string i() { return charset; }

        // 088's TextCodec.FoldAddressHeader: an address list after its name, a line broken after a comma where the next address would pass width
        public string Q(string name, string value, int width) {
            System.Collections.Generic.List<string> addresses = new System.Collections.Generic.List<string>();
            bool quoted = false;
            int depth = 0, from = 0;
            value = value ?? "";
            for (int k = 0; k <= value.Length; k++) {
                char c = k < value.Length ? value[k] : ',';
                if (c == '"') quoted = !quoted;
                else if (!quoted && c == '<') depth++;
                else if (!quoted && c == '>' && depth > 0) depth--;
                else if (c == ',' && (!quoted && depth == 0 || k == value.Length)) {
                    string address = value.Substring(from, k - from).Trim();
                    if (address.Length > 0) addresses.Add(address);
                    from = k + 1;
                }
            }
            StringBuilder sb = new StringBuilder(name);
            int lineLength = name.Length;
            for (int k = 0; k < addresses.Count; k++) {
                if (k > 0 && lineLength + 2 + addresses[k].Length > width) {
                    sb.Append(",\r\n ");
                    lineLength = 1;
                }
                else if (k > 0) {
                    sb.Append(", ");
                    lineLength += 2;
                }
                sb.Append(addresses[k]);
                lineLength += addresses[k].Length;
            }
            return sb.ToString();
        }

        // 088's TextCodec.FoldHeader: a line longer than width broken before the last space or tab that keeps a piece within it
        public string P(string line, int width) {
            char[] space = { ' ', '\t' };
            StringBuilder sb = new StringBuilder();
            int start = 0;
            while (line.Length - start > width) {
                int cut = line.LastIndexOfAny(space, start + width, width);
                if (cut <= start) {
                    cut = line.IndexOfAny(space, start + width);
                    if (cut < 0) break;
                }
                sb.Append(line, start, cut - start).Append("\r\n");
                start = cut;
            }
            return sb.Append(line, start, line.Length - start).ToString();
        }
    }

    internal static partial class HttpHeaders {
        // 088's HeaderParser2.ParseHeaders: "Name: value" lines into headers, a folded line added to the last one
        public static void N(ObjectList2 headers, string text) {
            foreach (string line in (text ?? "").Replace("\r\n", "\n").Split('\n')) {
                if (line.Trim().Length == 0) continue;
                int colon = line.IndexOf(':');
                if ((line[0] == ' ' || line[0] == '\t' || colon < 0) && headers.Count > 0) {
                    HttpHeader last = (HttpHeader)headers[headers.Count - 1];
                    headers[headers.Count - 1] = new HttpHeader(last.N(), last.C() + " " + line.Trim());
                }
                else if (colon > 0) {
                    headers.Add(new HttpHeader(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
                }
            }
        }
    }

    // 088's MessageIdGenerator: the unique left part of a Message-ID and the id with the sender's domain
    internal static class HashHelper {
        // 088's MessageIdGenerator.Generate: the owner, the time and random bytes hashed (6 MD5, 7 SHA-1, 15 SHA-256) into hex
        public static string H(object owner, int algorithm) {
            byte[] nonce = RandomNumberGenerator.GetBytes(16);
            byte[] seed = Encoding.UTF8.GetBytes(RuntimeHelpers.GetHashCode(owner) + ":" + DateTime.UtcNow.Ticks + ":" + Convert.ToHexString(nonce));
            byte[] hash = algorithm == 6 ? MD5.HashData(seed) : algorithm == 15 ? SHA256.HashData(seed) : SHA1.HashData(seed);
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        // 088's MessageIdGenerator.Format: "left@domain" of the From address (the local host's name when it has none)
        public static string N(string id, string from) {
            int at = from == null ? -1 : from.LastIndexOf('@');
            string domain = at < 0 ? "" : from.Substring(at + 1).TrimEnd('>', ' ');
            return id + "@" + (domain.Length > 0 ? domain : CollectionHelper.H());
        }
    }

    internal sealed partial class DateFormatter {
        // 088's DateFormatter.FormatCurrentDate: now as an RFC 5322 date ("Tue, 15 Dec 2026 01:42:17 +0000")
        public static string v() {
            DateTimeOffset now = DateTimeOffset.Now;
            TimeSpan offset = now.Offset;
            return now.ToString("ddd, dd MMM yyyy HH:mm:ss ", CultureInfo.InvariantCulture) + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm", CultureInfo.InvariantCulture);
        }
    }

    internal static class MimeBuilder {
        // 088's TextDecoder.Transform: SMTP's transparency (RFC 5321 4.5.2), a '.' starting a line sent twice
        public static ByteBuffer KK(ByteBuffer body) {
            bool lineStart = true;
            byte[] data = body.K();
            return new ByteBuffer().H(Stuff(data, 0, data.Length, ref lineStart));
        }

        // The same over one block of a stream (MailConnectionBase's Pump): lineStart carries over from the block before
        internal static byte[] Stuff(byte[] data, int offset, int count, ref bool lineStart) {
            var result = new System.IO.MemoryStream(count + 16);
            for (int i = offset; i < offset + count; i++) {
                if (data[i] == '.' && lineStart) result.WriteByte((byte)'.');
                result.WriteByte(data[i]);
                lineStart = data[i] == '\n';
            }
            return result.ToArray();
        }
    }

    // 090's XOAuth2Sasl (088's XOAuth2Auth): SASL XOAUTH2, the user and the bearer token
    internal sealed class Any : Authenticator {
        public override string GenerateResponse(string user, string password, string authorizationId) {
            return EncodeResponse("user=" + (user ?? "") + "\u0001auth=Bearer " + (password ?? "") + "\u0001\u0001");
        }
    }
}
