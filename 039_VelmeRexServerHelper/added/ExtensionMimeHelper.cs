using System;
using System.Collections.Generic;

namespace VelmeRex.Server.Helper
{
    /// <summary>
    /// The content type that a browser is given for a distributed file, from the file's extension (with or without its
    /// dot); an unknown extension is sent as plain bytes.
    /// </summary>
    internal static class ExtensionMimeHelper
    {
        private static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
        {
            ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["xlsm"] = "application/vnd.ms-excel.sheet.macroEnabled.12",
            ["xls"] = "application/vnd.ms-excel",
            ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            ["pdf"] = "application/pdf",
            ["csv"] = "text/csv",
            ["txt"] = "text/plain",
            ["html"] = "text/html",
            ["htm"] = "text/html",
            ["xml"] = "application/xml",
            ["json"] = "application/json",
            ["zip"] = "application/zip",
            ["png"] = "image/png",
            ["jpg"] = "image/jpeg",
        };

        internal static string WindowsToGoogle(this string extension) =>
            Types.TryGetValue((extension ?? string.Empty).TrimStart('.'), out var type) ? type : "application/octet-stream";
    }
}
