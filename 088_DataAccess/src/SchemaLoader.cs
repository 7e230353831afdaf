/*
 * Loads schemas from files or streams in several formats and keeps them for lookup by version and
 * transaction. Each loaded schema is appended to schemas and its key to keys, so keys[i] names
 * schemas[i]; Load also records a normalized file name in fileNames after each successful call.
 * Settings such as loop name, version, prefix, suffix and tag must be set before loading, because
 * the loaders read them at load time. FindSchema searches the keys, with fallbacks for CONTRL
 * transactions and for matching against file names.
 */
using System;
using System.Globalization;
using System.IO;

namespace DataAccess
{
    internal sealed class SchemaLoader : BaseCommand
    {
        /// <summary>
        /// Upper-case lookup keys parallel to schemas; duplicates are kept, and FindSchema returns
        /// the earliest match.
        /// </summary>
        private ObjectList3 keys = new ObjectList3();
        /// <summary>
        /// One entry per successful Load call; stream loads add none, and a text schema file adds
        /// one entry however many schemas it holds.
        /// </summary>
        private ObjectList3 fileNames = new ObjectList3();
        private ObjectList3 schemas = new ObjectList3();
        /// <summary>
        /// Passed to SchemaImporter as its loop marker; defaults to "Loop".
        /// </summary>
        private string loopName = "";
        /// <summary>
        /// Passed to SchemaImporter as its root element name; it is not part of any lookup key.
        /// </summary>
        private string version = "";
        /// <summary>
        /// prefix and suffix build a fallback key in RegisterKey when a schema has no id of its
        /// own.
        /// </summary>
        private string prefix = "";
        private string suffix = "";
        /// <summary>
        /// Passed to BuildJsonSchema for JSON schemas.
        /// </summary>
        private string tag = "";

        public SchemaLoader()
        {
            loopName = "Loop";
        }

        public void SetLoopName(string value)
        {
            loopName = value;
        }

        public void SetVersion(string value)
        {
            version = value;
        }

        public void SetPrefix(string value)
        {
            prefix = value;
        }

        public void SetSuffix(string value)
        {
            suffix = value;
        }

        public void SetTag(string value)
        {
            tag = value;
        }

        public ObjectList3 GetSchemas()
        {
            return schemas;
        }

        /// <summary>
        /// Format 0 detects the kind: the first two bytes are checked first, then the extension,
        /// and anything unrecognized is read as text schemas; formats 1 to 6 pick a loader
        /// directly, and any other value throws. An IOException from any step is wrapped in an
        /// EdiException.
        /// </summary>
        public void Load(string path, int format)
        {
            try
            {
                if (format == 0)
                {
                    // The binary check opens and reads the file, so an unreadable path fails here
                    // before any extension is considered.
                    if (this.IsBinarySchema(path))
                    {
                        this.LoadX12Schema(path);
                    }
                    else if (this.IsXsdFile(path))
                    {
                        this.LoadFlatSchema(path);
                    }
                    else if (this.IsPythonFile(path))
                    {
                        this.LoadXmlSchema(path);
                    }
                    else if (this.IsConfigFile(path))
                    {
                        this.LoadConfigSchema(path);
                    }
                    else if (this.IsJsonFile(path))
                    {
                        this.BuildJsonSchema(path, (DataStream)null, this.tag);
                    }
                    else
                    {
                        this.LoadTextSchemas(path);
                    }
                }
                else if (format == 1)
                {
                    this.LoadX12Schema(path);
                }
                else if (format == 2)
                {
                    this.LoadFlatSchema(path);
                }
                else if (format == 3)
                {
                    this.LoadTextSchemas(path);
                }
                else if (format == 4)
                {
                    this.LoadXmlSchema(path);
                }
                else if (format == 5)
                {
                    this.LoadConfigSchema(path);
                }
                else if (format == 6)
                {
                    this.BuildJsonSchema(path, (DataStream)null, this.tag);
                }
                else
                {
                    throw new EdiException(1044, "Invalid schema format.");
                }
                // Reached only when the load succeeded.
                this.RegisterFileName(path);
            }
            catch (IOException ex)
            {
                throw new EdiException((Exception)ex);
            }
        }

        /// <summary>
        /// Builds keys of the form version-transaction in upper case and returns the first schema
        /// whose key matches; when none matches it tries the fallbacks below and returns null if
        /// they fail too.
        /// </summary>
        public EdiSourceSegment FindSchema(EdiWriterBase standard, string transaction)
        {
            string key = standard.GetVersion();
            string fullKey = null;
            // Versions longer than five characters give two candidates, e.g. version 004010X098
            // with transaction 837 gives the full key 004010X098-837 and the short key 00401-837.
            if (key.Length > 5)
            {
                fullKey = (key + "-" + transaction).ToUpper(CultureInfo.InvariantCulture);
                key = StringUtil2.Substring(key, 0, 5);
            }
            // For an InterchangeHandler, directly or as the inner standard, a short key starting
            // with a single '0' gets another '0' in front and is cut back to five characters, e.g.
            // 04010 becomes 00401.
            if (standard is InterchangeHandler || (standard.GetInnerStandard() != null && standard.GetInnerStandard() is InterchangeHandler))
            {
                if (key != null && key.Length > 2 && key[0] == '0' && key[1] != '0')
                {
                    key = "0" + key;
                    if (key.Length > 5)
                    {
                        key = StringUtil2.Substring(key, 0, 5);
                    }
                }
            }
            key = key + "-" + transaction;
            key = key.ToUpper(CultureInfo.InvariantCulture);
            int count = this.keys.Count;
            for (int index = 0; index < count; index++)
            {
                if ((fullKey != null && fullKey.Equals(this.keys[index])) || key.Equals(this.keys[index]))
                {
                    return (EdiSourceSegment)schemas[index];
                }
            }
            // The inner standard's type overrides the outer one when an inner standard exists.
            int standardType = standard.GetStandardType();
            EdiWriterBase inner = standard.GetInnerStandard();
            if (inner != null)
            {
                standardType = inner.GetStandardType();
            }
            // For type 1, a CONTRL transaction accepts any schema whose key ends in CONTRL,
            // whatever its version.
            if (standardType == 1 && EdiHelper.AreEqual(transaction, "CONTRL"))
            {
                count = this.keys.Count;
                for (int index = 0; index < count; index++)
                {
                    key = (string)this.keys[index];
                    if (key.EndsWith("CONTRL", StringComparison.Ordinal))
                    {
                        return (EdiSourceSegment)schemas[index];
                    }
                }
            }
            // For type 4, the short key is searched within the recorded file names, e.g. key
            // 00401-850 matches a file recorded as 00401-850.BIN.
            if (standardType == 4)
            {
                count = fileNames.Count;
                for (int index = 0; index < count; index++)
                {
                    if (((string)fileNames[index]).IndexOf(key, StringComparison.Ordinal) >= 0)
                    {
                        return (EdiSourceSegment)schemas[index];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each file loader below appends one schema and registers its key.
        /// </summary>
        public void LoadX12Schema(string path)
        {
            BinarySchemaReader reader = new BinarySchemaReader();
            EdiSourceSegment schema = reader.ReadFile(path);
            schemas.Add(schema);
            this.RegisterKey(schema);
        }

        public void LoadFlatSchema(string path)
        {
            SchemaImporter importer = new SchemaImporter();
            importer.SetLoopMarker(this.loopName);
            importer.SetRootElementName(this.version);
            EdiSourceSegment schema = importer.ImportByName(path);
            schemas.Add(schema);
            this.RegisterKey(schema);
        }

        public void LoadXmlSchema(string path)
        {
            PythonSchemaReader reader = new PythonSchemaReader();
            EdiSourceSegment schema = reader.Read(path);
            schemas.Add(schema);
            this.RegisterKey(schema);
        }

        public void LoadConfigSchema(string path)
        {
            ConfigSchemaReader reader = new ConfigSchemaReader();
            EdiSourceSegment schema = reader.Read(path);
            schemas.Add(schema);
            this.RegisterKey(schema);
        }

        /// <summary>
        /// A text schema file can hold several schemas; each is stored and keyed in turn.
        /// </summary>
        public void LoadTextSchemas(string path)
        {
            TextSchemaReader reader = new TextSchemaReader();
            EdiSourceSegment[] loaded = reader.ReadFile(path);
            for (int index = 0; index < loaded.Length; index++)
            {
                schemas.Add(loaded[index]);
                this.RegisterKey(loaded[index]);
            }
        }

        public void BuildJsonSchema(string path, DataStream stream, string tag)
        {
            SchemaBuilder builder = new SchemaBuilder();
            EdiSourceSegment schema = builder.Build(path, stream, tag);
            schemas.Add(schema);
            this.RegisterKey(schema);
        }

        /// <summary>
        /// Only binary, flat, text and JSON formats can read from a stream; formats 0, 4 and 5
        /// throw. Stream loads record no file name.
        /// </summary>
        public void LoadFromStream(DataStream stream, int format)
        {
            if (format == 0)
            {
                throw new EdiException(1044, "Schema format (automatic) cannot be used with input stream.");
            }
            else if (format == 1)
            {
                this.LoadX12Stream(stream);
            }
            else if (format == 2)
            {
                this.LoadFlatStream(stream);
            }
            else if (format == 3)
            {
                this.LoadTextStream(stream);
            }
            else if (format == 4)
            {
                throw new EdiException(1044, "Schema format (BOTS) cannot be used with input stream.");
            }
            else if (format == 6)
            {
                // A JSON schema from a stream is built with a null path.
                this.BuildJsonSchema((string)null, stream, this.tag);
            }
            else if (format == 5)
            {
                throw new EdiException(1044, "Schema format (Altova) cannot be used with input stream.");
            }
            else
            {
                throw new EdiException(1044, "Invalid schema format.");
            }
        }

        public void LoadX12Stream(DataStream stream)
        {
            BinarySchemaReader reader = new BinarySchemaReader();
            EdiSourceSegment schema = reader.ReadStream(stream);
            this.RegisterKey(schema);
            schemas.Add(schema);
        }

        public void LoadFlatStream(DataStream stream)
        {
            SchemaImporter importer = new SchemaImporter();
            importer.SetLoopMarker(this.loopName);
            importer.SetRootElementName(this.version);
            EdiSourceSegment schema = importer.ImportFromSource(stream);
            this.RegisterKey(schema);
            schemas.Add(schema);
        }

        public void LoadTextStream(DataStream stream)
        {
            TextSchemaReader reader = new TextSchemaReader();
            EdiSourceSegment[] loaded = reader.ReadStream(stream);
            for (int index = 0; index < loaded.Length; index++)
            {
                this.RegisterKey(loaded[index]);
                schemas.Add(loaded[index]);
            }
        }

        public void RegisterFileName(string path)
        {
            // Keeps only the part after the last slash or backslash, turns underscores into
            // hyphens and upper-cases it, e.g. schemas\00401_850.bin becomes 00401-850.BIN; a path
            // with no separator is used whole.
            string name = path.Replace("\\", "/");
            name = StringUtil2.Substring(name, name.LastIndexOf('/') + 1).Replace("_", "-").ToUpper(CultureInfo.InvariantCulture);
            fileNames.Add(name);
        }

        /// <summary>
        /// Copies settings, keys and schemas from another loader; the schema objects themselves are
        /// shared, not duplicated, and fileNames is left as it is.
        /// </summary>
        public void CopyFrom(SchemaLoader source)
        {
            base.CopyFrom(source);
            loopName = source.loopName;
            version = source.version;
            prefix = source.prefix;
            suffix = source.suffix;
            tag = source.tag;
            keys.Clear();
            for (int count = source.keys.Count, index = 0; index < count; index++)
            {
                keys.Add(source.keys[index]);
            }
            schemas.Clear();
            for (int index = 0; index < source.schemas.Count; index++)
            {
                schemas.Add(source.schemas[index]);
            }
        }

        private void RegisterKey(EdiSourceSegment schema)
        {
            // Uses the schema's own id; when that is empty or "-" and both prefix and suffix are
            // set, the key becomes the first five characters of the prefix, a hyphen and the
            // suffix, e.g. prefix 004010 and suffix 850 give 00401-850.
            string key = schema.GetSchemaId();
            if (key.Length <= 0 || key.Equals("-"))
            {
                if (prefix.Length > 0 && suffix.Length > 0)
                {
                    key = prefix;
                    if (key.Length > 5)
                    {
                        key = StringUtil2.Substring(key, 0, 5);
                    }
                    key = key + "-" + suffix;
                }
            }
            // Stored in upper case to agree with the upper-case keys FindSchema builds.
            key = key.ToUpper(CultureInfo.InvariantCulture);
            keys.Add(key);
        }

        private bool IsXsdFile(string path)
        {
            // Extension checks compare the path after EdiHelper.ToLower using ordinal EndsWith, so
            // an upper-case extension still matches.
            return EdiHelper.ToLower(path).EndsWith(".xsd", StringComparison.Ordinal);
        }

        private bool IsPythonFile(string path)
        {
            return EdiHelper.ToLower(path).EndsWith(".py", StringComparison.Ordinal);
        }

        private bool IsConfigFile(string path)
        {
            return EdiHelper.ToLower(path).EndsWith(".config", StringComparison.Ordinal);
        }

        private bool IsJsonFile(string path)
        {
            return EdiHelper.ToLower(path).EndsWith(".json", StringComparison.Ordinal);
        }

        /// <summary>
        /// Reads the first two bytes and compares them with two fixed pairs: one means a binary
        /// schema, the other throws error 1044 for an incompatible binary schema, and anything else
        /// is not binary.
        /// </summary>
        private bool IsBinarySchema(string path)
        {
            DataStream stream = null;
            try
            {
                stream = new FileReadStream2(path);
                byte[] header = new byte[2];
                // The count returned by Read is not checked; a file shorter than two bytes leaves
                // zeros in header, which match neither pair.
                stream.Read(header, 0, header.Length);
                if (header[0] == 7 && header[1] == 2)
                {
                    return true;
                }
                if (header[0] == 7 && header[1] == 1)
                {
                    throw new EdiException(1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
                }
                return false;
            }
            finally
            {
                // The stream is closed on every path, including the throw.
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }
    }
}
