/*
 * Builds a fixed lookup table from file extensions to MIME type strings. A static constructor
 * fills one shared dictionary with lowercase extension keys written without a leading dot, such as
 * "jpg", each paired with its media type, such as "image/jpeg". The table is filled once, before
 * the class is first used, and nothing in the class changes it afterwards.
 */
namespace OAuthClient
{
	/// <summary>
	/// This class contains simple mime type mappings for various file types.
	/// </summary>
	internal class MimeTypes
	{
		/// <summary>
		/// Shared by all code that reads the class; it is created and filled only in the static
		/// constructor below, so it holds every pair once that constructor finishes.
		/// </summary>
		private static VariableDictionary<string, string> mimeTypes;
		/// <summary>
		/// The runtime runs this once, before the class is first used, so every read sees the full
		/// table.
		/// </summary>
		static MimeTypes()
		{
			mimeTypes = new VariableDictionary<string, string>();
			// Each extension below appears exactly once, so no key is set twice.
			mimeTypes.S("aac", "audio/aac");
			mimeTypes.S("abw", "application/x-abiword");
			mimeTypes.S("apng", "image/apng");
			mimeTypes.S("arc", "application/x-freearc");
			mimeTypes.S("avif", "image/avif");
			mimeTypes.S("avi", "video/x-msvideo");
			mimeTypes.S("azw", "application/vnd.amazon.ebook");
			mimeTypes.S("bin", "application/octet-stream");
			mimeTypes.S("bmp", "image/bmp");
			mimeTypes.S("bz", "application/x-bzip");
			mimeTypes.S("bz2", "application/x-bzip2");
			mimeTypes.S("cda", "application/x-cdf");
			mimeTypes.S("csh", "application/x-csh");
			mimeTypes.S("css", "text/css");
			mimeTypes.S("csv", "text/csv");
			mimeTypes.S("doc", "application/msword");
			mimeTypes.S("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
			mimeTypes.S("eot", "application/vnd.ms-fontobject");
			mimeTypes.S("epub", "application/epub+zip");
			mimeTypes.S("gz", "application/gzip");
			mimeTypes.S("gif", "image/gif");
			// Several extensions share one value, as htm and html do here and jpeg and jpg below,
			// so the map cannot be reversed to get a single extension.
			mimeTypes.S("htm", "text/html");
			mimeTypes.S("html", "text/html");
			mimeTypes.S("ico", "image/vnd.microsoft.icon");
			mimeTypes.S("ics", "text/calendar");
			mimeTypes.S("jar", "application/java-archive");
			mimeTypes.S("jpeg", "image/jpeg");
			mimeTypes.S("jpg", "image/jpeg");
			mimeTypes.S("js", "text/javascript");
			mimeTypes.S("json", "application/json");
			mimeTypes.S("jsonld", "application/ld+json");
			// This value holds two types in one comma-separated string, the same for midi below.
			mimeTypes.S("mid", "audio/midi, audio/x-midi");
			mimeTypes.S("midi", "audio/midi, audio/x-midi");
			mimeTypes.S("mjs", "text/javascript");
			mimeTypes.S("mp3", "audio/mpeg");
			mimeTypes.S("mp4", "video/mp4");
			mimeTypes.S("mpeg", "video/mpeg");
			mimeTypes.S("mpkg", "application/vnd.apple.installer+xml");
			mimeTypes.S("odp", "application/vnd.oasis.opendocument.presentation");
			mimeTypes.S("ods", "application/vnd.oasis.opendocument.spreadsheet");
			mimeTypes.S("odt", "application/vnd.oasis.opendocument.text");
			mimeTypes.S("oga", "audio/ogg");
			mimeTypes.S("ogv", "video/ogg");
			mimeTypes.S("ogx", "application/ogg");
			mimeTypes.S("opus", "audio/opus");
			mimeTypes.S("otf", "font/otf");
			mimeTypes.S("png", "image/png");
			mimeTypes.S("pdf", "application/pdf");
			mimeTypes.S("php", "application/x-httpd-php");
			mimeTypes.S("ppt", "application/vnd.ms-powerpoint");
			mimeTypes.S("pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
			mimeTypes.S("rar", "application/vnd.rar");
			mimeTypes.S("rtf", "application/rtf");
			mimeTypes.S("sh", "application/x-sh");
			mimeTypes.S("svg", "image/svg+xml");
			mimeTypes.S("tar", "application/x-tar");
			mimeTypes.S("tif", "image/tiff");
			mimeTypes.S("tiff", "image/tiff");
			// Here ts maps to an MPEG transport stream video, not to a text or script type.
			mimeTypes.S("ts", "video/mp2t");
			mimeTypes.S("ttf", "font/ttf");
			mimeTypes.S("txt", "text/plain");
			mimeTypes.S("vsd", "application/vnd.visio");
			mimeTypes.S("wav", "audio/wav");
			mimeTypes.S("weba", "audio/webm");
			mimeTypes.S("webm", "video/webm");
			mimeTypes.S("webp", "image/webp");
			mimeTypes.S("woff", "font/woff");
			mimeTypes.S("woff2", "font/woff2");
			mimeTypes.S("xhtml", "application/xhtml+xml");
			mimeTypes.S("xls", "application/vnd.ms-excel");
			mimeTypes.S("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
			mimeTypes.S("xml", "application/xml");
			mimeTypes.S("xul", "application/vnd.mozilla.xul+xml");
			mimeTypes.S("zip", "application/zip");
			mimeTypes.S("3gp", "video/3gpp");
			mimeTypes.S("3g2", "video/3gpp2");
			mimeTypes.S("7z", "application/x-7z-compressed");
		}
	}
}
