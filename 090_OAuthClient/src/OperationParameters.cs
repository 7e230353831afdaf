/*
 * Collects the inputs that every remote file operation reads and turns them into a request URL.
 * LoadFrom copies the named inputs and two stream objects out of the context and records the
 * operation kind. AddParameters appends op and the caller's name/value pairs to queryParameters,
 * and BuildUrl joins baseurl, Path and that query. Call order matters: LoadFrom, then
 * AddParameters, then BuildUrl, since op is taken from Operation.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace OAuthClient {
internal class OperationParameters {
  internal OperationNames.OperationKind Operation;
  BinaryValue inputStream ;
  BinaryValue fileStream ;
  string baseUrl ;
  string blockSize ;
  string content ;
  string createParent ;
  string destination ;
  string encoding ;
  string filePath ;
  string group ;
  string newLength ;
  string oldSnapshotName ;
  string overwrite ;
  string owner ;
  string path ;
  string permission ;
  string recursive ;
  string snapshotName ;
  string sources ;
  string user ;
  string writeToFile ;
  /// <summary>
  /// Each call overwrites every field listed here, but queryParameters is never cleared, so pairs
  /// added earlier stay in later URLs.
  /// </summary>
  public void LoadFrom (MIRORELContext context, OperationNames.OperationKind operation) {
    this .Operation = operation;
    this .baseUrl = context .GetInput ("baseurl");
    this .blockSize = context .GetInput ("BlockSize");
    this .content = context .GetInput ("Content");
    this .createParent = context .GetInput ("CreateParent");
    this .destination = context .GetInput ("Destination");
    this .encoding = StringUtil2 .kq (context .GetInput ("Encoding"), "NONE");
    this .filePath = context .GetInput ("FilePath");
    this .fileStream = (BinaryValue) context .GetObject ("stream:FileStream");
    this .group = context .GetInput ("Group");
    this .newLength = context .GetInput ("NewLength");
    this .oldSnapshotName = context .GetInput ("OldSnapshotName");
    this .overwrite = context .GetInput ("Overwrite");
    this .owner = context .GetInput ("Owner");
    this .path = context .GetInput ("Path");
    this .permission = context .GetInput ("Permission");
    this .recursive = context .GetInput ("Recursive");
    this .snapshotName = context .GetInput ("SnapshotName");
    this .sources = context .GetInput ("Sources");
    this .inputStream = (BinaryValue) context .GetObject ("stream:Stream");
    this .user = context .GetInput ("User");
    this .writeToFile = context .GetInput ("WriteToFile");
  }
  /// <summary>
  /// Grows on every AddParameters call; a second call repeats op and every pair in the URL.
  /// </summary>
  internal ItemList<NameValuePair> queryParameters = new ItemList<NameValuePair> () ;
  public OperationParameters () {}
  public void SetBaseUrl (string url) {
    this .baseUrl = url;
  }
  public string BuildUrl () {
    return OperationParameters .BuildPath (this .baseUrl, this .path, this .queryParameters);
  }
  /// <summary>
  /// Builds root, then the path, then the query. The path goes through StringUtil2.TZ, and any
  /// TZ("/") inside the result is put back as "/". A leading and a trailing slash are added only
  /// when missing, so root "R" with path "dir/a" gives "R/dir/a/". An empty path leaves root as it
  /// is, and the query is appended only when query.yC() is not 0.
  /// </summary>
  public static string BuildPath (string root, string relativePath, ItemList<NameValuePair> query) {
    string result = root;
    if (!StringUtil2 .Tk (relativePath)) {
      relativePath = StringUtil2 .TZ (relativePath) .Replace (StringUtil2 .TZ ("/"), "/");
      result += (relativePath .StartsWith ("/") ? "": "/") + relativePath + (relativePath .EndsWith ("/") ? "": "/");
    }
    if (query != null && query .yC () != 0) result += ProviderUtilities .BuildEncodedQueryString (query, true);
    return result;
  }
  /// <summary>
  /// A pair is added only when StringUtil2.Tk is false for its value, so unset inputs stay out of
  /// the query.
  /// </summary>
  public static void AddQuery (ItemList<NameValuePair> query, string name, string value) {
    if (!StringUtil2 .Tk (value)) query .Add (new NameValuePair (name, value));
  }
  public void AddParameters (string[] names, string[] values) {
    // On the first call op leads the query, ahead of the caller's names.
    OperationParameters .AddQuery (this .queryParameters, "op", OperationNames .GetOperationName (this .Operation));
    // Names and values are paired by index, so values must be at least as long as names.
    for (int i = 0 ; i < names .Length ; i++) OperationParameters .AddQuery (this .queryParameters, names [i], values [i]);
  }
  public BinaryValue GetInputStream () {
    return this .inputStream;
  }
  public BinaryValue GetFileStream () {
    return this .fileStream;
  }
  public string GetBlockSize () {
    return this .blockSize;
  }
  public string GetContent () {
    return this .content;
  }
  public string GetCreateParent () {
    return this .createParent;
  }
  public string GetDestination () {
    return this .destination;
  }
  public string GetEncoding () {
    return this .encoding;
  }
  public string GetFilePath () {
    return this .filePath;
  }
  public string GetGroup () {
    return this .group;
  }
  public string GetNewLength () {
    return this .newLength;
  }
  public string GetOldSnapshotName () {
    return this .oldSnapshotName;
  }
  public string GetOverwrite () {
    return this .overwrite;
  }
  public string GetOwner () {
    return this .owner;
  }
  /// <summary>
  /// Null makes BuildPath skip the path part entirely, as GetOperation2 uses it.
  /// </summary>
  public void SetPath (string value) {
    this .path = value;
  }
  public string GetPermission () {
    return this .permission;
  }
  public string GetRecursive () {
    return this .recursive;
  }
  public string GetSnapshotName () {
    return this .snapshotName;
  }
  public string GetSources () {
    return this .sources;
  }
  public string GetUser () {
    return this .user;
  }
  public string GetWriteToFile () {
    return this .writeToFile;
  }
}
}
