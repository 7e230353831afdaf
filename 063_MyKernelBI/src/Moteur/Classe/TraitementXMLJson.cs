/*
 * Reads XML or JSON documents from the streams of an execution file and exposes them as a table of
 * string columns. Columns come from the first stream: its text is classed as JSON or XML, the node
 * named by the structure's XPathSelected is located, and the leaf paths under it become dotted
 * column names mapped to positions. Each stream is then read as a page: a JSON page is flattened
 * into rows, an XML page gives one row, and every row is sized to the column count. The table is
 * produced lazily through a cached getter made on the first GetTableDonnee call, and the preview,
 * column reading, counting and record listing go through it. Each stream is copied to memory
 * before reading and then sought back to its start.
 */
namespace MyKernel.BI.Moteur.Classe
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using global::MyException.FW.Classe;
    using global::MyException.FW.Helper;
    using global::MyException.FW.Interface;
    using global::GalroVik.FW;
    using global::GalroVik.FW.Classe;
    using global::GalroVik.FW.Helper;
    using global::GalroVik.FW.Interface;
    using global::GalroVik.FW.MyEnum;
    using global::GalroVik.FW.Struct;
    using global::MyKernel.BI.BI.Classe;
    using global::MyKernel.BI.BI.Helper;
    using global::MyKernel.BI.BI.Interface;
    using global::MyKernel.BI.BI.MyEnum;
    using global::MyKernel.BI.Execution.Classe;
    using global::MyKernel.BI.Helper;
    using global::MyKernel.BI.Interface;
    using global::MyCore.FW.Helper;
    using global::MyTranslation.FW;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Instances keep state between calls in two lazily filled caches, the table getter and the row
    /// count.
    /// </summary>
    public sealed class TraitementXMLJson : TraitementFichierTexteBase
    {
        /// <summary>
        /// Same structure object handed to the base, kept here with its concrete type so
        /// XPathSelected can be read.
        /// </summary>
        private readonly StructureXMLJson structureXmlJson;
        /// <summary>
        /// Supplies UrlSuivanteProprieteNom, the name under which a page's next URL is looked up.
        /// </summary>
        private readonly AccesWebServiceModele webServiceAccess;
        private readonly Action<string> logAction;

        /// <summary>
        /// Null until CountRows first succeeds; after that the stored count is returned without
        /// reading the streams again.
        /// </summary>
        private int? cachedRowCount;
        /// <summary>
        /// Created on the first GetTableDonnee call and reused afterwards, so every later call goes
        /// through the same getter.
        /// </summary>
        private Func<bool, int, RetourAvecErreur<IDonneesTable>> cachedTableGetter;

        internal TraitementXMLJson(StructureXMLJson structure, AccesWebServiceModele accesWebServiceModele, IExecutionFichier executionFichier, Action<string> actionEcritureLogMappageDynamique)
            : base(structure, executionFichier)
        {
            this.structureXmlJson = structure;
            this.webServiceAccess = accesWebServiceModele;
            this.logAction = actionEcritureLogMappageDynamique;
        }

        /// <summary>
        /// Previews the table as up to 15 rows of object arrays plus the column names; nbLigneMax
        /// is passed on to the table getter, so a smaller limit gives fewer rows.
        /// </summary>
        internal RetourAvecErreur<InfoGetDonnees> ReadTableInfo(int nbLigneMax)
        {
            RetourAvecErreur<IDonneesTable> table = this.GetTableDonnee(false, nbLigneMax);
            if (!table.IsOperationReussie)
            {
                return table.ToRetour<InfoGetDonnees>();
            }

            // Fixed preview size; when the data ends earlier the array is shrunk, e.g. 4 rows give
            // an array of length 4.
            const int count = 15;
            using IEnumerator<RetourAvecErreur<IReadOnlyList<string>>> enumer = ((IEnumerable<RetourAvecErreur<IReadOnlyList<string>>>)table.Retour).GetEnumerator();
            object[][] lignes = new object[count][];
            for (int i = 0; i < count; i++)
            {
                if (!enumer.MoveNext())
                {
                    // i is the number of slots visited so far, so the trimmed array keeps exactly
                    // those.
                    Array.Resize(ref lignes, i);
                    break;
                }

                RetourAvecErreur<IReadOnlyList<string>> ligne = enumer.Current;
                // A null row is skipped, but its slot still counts toward the 15 and stays null in
                // the array.
                if (ligne is null)
                {
                    continue;
                }

                // The first failing row ends the preview, and its error is returned instead of the
                // rows read so far.
                if (!ligne.IsOperationReussie)
                {
                    return ligne.ToRetour<InfoGetDonnees>();
                }

                lignes[i] = Enumerable.ToArray<object>(ligne.Retour);
            }

            return new InfoGetDonnees(lignes, table.Retour.Colonnes);
        }

        /// <summary>
        /// nbLigneMax reaches BuildTableData through the getter; -1 means no limit.
        /// </summary>
        protected override RetourAvecErreur<IDonneesTable> GetTableDonnee(bool isVerifierHomogeneiteFichiersConsolided, int nbLigneMax = -1)
        {
            if (this.cachedTableGetter is null)
            {
                // Built once from BuildTableData, the cache setting and the configuration name of
                // the execution file.
                this.cachedTableGetter = MemoryCacheDonneesTableHelper.CreateCachedGetter(this.BuildTableData, this.IsCacheEnabled(), this._ExecutionFichier.NomConfiguration);
            }
            return this.cachedTableGetter(isVerifierHomogeneiteFichiersConsolided, nbLigneMax);
        }

        /// <summary>
        /// Validates the structure, reads column names from the first stream, then returns a table
        /// whose rows come lazily from IterateRecordLines over the same enumerator.
        /// </summary>
        private RetourAvecErreur<DonneesTableEnumerable> BuildTableData(bool isVerifierHomogeneiteFichiersConsolided, int nbLigneMax)
        {
            RetourAvecErreur validation = this._Structure.ValiderChampsEtSyntaxeVariables();
            if (!validation.IsOperationReussie)
            {
                return validation.ToRetour<DonneesTableEnumerable>();
            }

            // The enumerator is handed on to IterateRecordLines after its first element is read
            // here, so this method does not dispose it.
            IEnumerator<RetourAvecErreurDisposable<MyDisposable<Stream>>> streams = this._ExecutionFichier.GetStream().GetEnumerator();
            if (!streams.MoveNext())
            {
                // Having no stream at all is thrown as an exception rather than returned as an
                // error result.
                throw new ArgumentException();
            }

            // Column names come only from the first stream; later pages are mapped onto these
            // positions.
            RetourAvecErreur<Dictionary<string, int>> colonnes = this.ReadColumnIndexes(streams.Current);
            if (!colonnes.IsOperationReussie)
            {
                return colonnes.ToRetour<DonneesTableEnumerable>();
            }

            Dictionary<string, int> dico = colonnes.Retour;
            // The column order is the key order of the dictionary, whose values are the positions
            // from ReadColumnIndexes.
            List<string> colonnesOrdonnees = Enumerable.ToList(colonnes.Retour.Keys);
            // Nothing is read here yet: rows are produced only when the returned table is
            // enumerated.
            IEnumerable<RetourAvecErreur<IReadOnlyList<string>>> donnees = this.IterateRecordLines(streams, colonnesOrdonnees, dico, nbLigneMax);
            return new DonneesTableEnumerable(colonnesOrdonnees, donnees, dico);
        }

        /// <summary>
        /// Yields one row per record across all page streams, counting over every page so that
        /// nbLigneMax caps the total rather than each page.
        /// </summary>
        private IEnumerable<RetourAvecErreur<IReadOnlyList<string>>> IterateRecordLines(IEnumerator<RetourAvecErreurDisposable<MyDisposable<Stream>>> streams, List<string> colonnesOrdonnees
           , IReadOnlyDictionary<string, int> dico, int nbLigneMax)
        {
            var idx = 0;
            foreach (var streamAvecErreur in streams.ToEnumerableEnGerantDisposePrudemment())
            {
                // A stream that failed to open yields its error as one row and ends the sequence.
                if (!streamAvecErreur.IsOperationReussie)
                {
                    yield return streamAvecErreur.ToRetour<IReadOnlyList<string>>();
                    yield break;
                }

                string json;
                var stream = streamAvecErreur.Retour;
                // The content is copied to memory and read as text; disposing the StreamReader
                // also disposes the memory copy.
                var memoryStreamTemporaire = new MemoryStream();
                StreamHelper.CopyStream(stream.Element, memoryStreamTemporaire);
                memoryStreamTemporaire.Seek(0, SeekOrigin.Begin);
                using (var reader = new StreamReader(memoryStreamTemporaire))
                {
                    json = reader.ReadToEnd();
                }

                // The source stream is sought back to its start after the copy, so it must be
                // seekable.
                stream.Element.Seek(0, SeekOrigin.Begin);

                // Each page is classed on its own, so JSON and XML pages may be mixed.
                var isJson = IsJsonText(json);
                var enregistrements = isJson
                    ? this.ReadJsonPageWithNext(json)
                    : this.ReadXmlPageWithNext(json, colonnesOrdonnees, dico);
                // A JSON page whose selected path is not found gives null and adds no row; the XML
                // branch always gives a sequence.
                if (enregistrements.colonnes is null)
                {
                    continue;
                }

                foreach (IReadOnlyList<string> colonneValeurs in enregistrements.colonnes)
                {
                    // Checked before each row: with nbLigneMax 0 nothing is yielded, and with 3
                    // the sequence ends when the fourth row would start.
                    if (nbLigneMax != -1 && idx == nbLigneMax)
                    {
                        yield break;
                    }

                    // Each row gets one slot per column of the first stream; values are placed by
                    // position and slots past the values stay null.
                    var record = new string[dico.Count];
                    for (var i = 0; i < colonneValeurs.Count; i++)
                    {
                        record[i] = colonneValeurs[i];
                    }

                    yield return RetourAvecErreurHelper.Create<IReadOnlyList<string>>(record);
                    idx++;
                }
            }
        }

        /// <summary>
        /// Turns the first stream's text into a case-insensitive map from column name to its
        /// position in the collected list.
        /// </summary>
        private RetourAvecErreur<Dictionary<string, int>> ReadColumnIndexes(RetourAvecErreurDisposable<MyDisposable<Stream>> s)
        {
            // Names that differ only in case are the same key here.
            Dictionary<string, int> dico = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            if (!s.IsOperationReussie)
            {
                return s.ToRetour<Dictionary<string, int>>();
            }

            var memoryStreamTemporaire = new MemoryStream();
            StreamHelper.CopyStream(s.Retour.Element, memoryStreamTemporaire);
            memoryStreamTemporaire.Seek(0, SeekOrigin.Begin);
            string json;
            using (StreamReader reader = new StreamReader(memoryStreamTemporaire))
            {
                json = reader.ReadToEnd();
            }

            s.Retour.Element.Seek(0, SeekOrigin.Begin);
            List<string> colonnes = IsJsonText(json)
                ? this.ReadJsonColumns(json)
                : this.ReadXmlColumns(json);
            // A missing selected node or an empty column list is reported as an incomplete
            // configuration.
            if (colonnes is null || colonnes.Count == 0)
            {
                return new RetourAvecErreur<Dictionary<string, int>>(null, false, Traduction.rs_ConfigurationIncorrectOuIncomplete);
            }

            // Position i in the collected list becomes index i, e.g. ["id","info.x"] gives id to 0
            // and info.x to 1.
            foreach (var colonne in colonnes.EnumererAvecIndex())
            {
                dico.Add(colonne.Element, colonne.Index);
            }

            return dico;
        }

        /// <summary>
        /// Decides by shape and then by parse: after trimming, the text must start and end with
        /// braces or with brackets, and JToken.Parse must succeed; any other text, XML included,
        /// gives false.
        /// </summary>
        internal static bool IsJsonText(string value)
        {
            value = value.Trim();
            var looksLikeJson = false;
            if (value.StartsWith("{", StringComparison.OrdinalIgnoreCase) && value.EndsWith("}", StringComparison.OrdinalIgnoreCase))
            {
                looksLikeJson = true;
            }
            else if (value.StartsWith("[", StringComparison.OrdinalIgnoreCase) && value.EndsWith("]", StringComparison.OrdinalIgnoreCase))
            {
                looksLikeJson = true;
            }

            if (!looksLikeJson)
            {
                return false;
            }

            try
            {
                // A parse exception lands in the catch and gives false, e.g. "{not json}" passes
                // the bracket test but fails here.
                return JToken.Parse(value) != null;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Null when the selected path leads nowhere, which ReadColumnIndexes reports as a
        /// configuration error.
        /// </summary>
        private List<string> ReadJsonColumns(string json)
        {
            JToken selecteds = GetNoeudSelectedJson(json, this.structureXmlJson.XPathSelected);
            if (selecteds != null)
            {
                return CollectJsonColumnNames(selecteds);
            }

            return null;
        }

        internal static List<string> CollectJsonColumnNames(JToken token)
        {
            List<string> colonnes = new List<string>();
            // If no child of the token has children of its own, the token itself is scanned;
            // otherwise only its first child is, as the model record. For
            // [{"id":1,"info":{"x":2}}] the first object is scanned and the columns are id and
            // info.x.
            JToken r = token.Children().Count(a => a.Children().Any()) == 0 ? token : token.First;
            CollectJsonPaths(colonnes, r, string.Empty);
            return colonnes;
        }

        /// <summary>
        /// Reads a JSON page as rows together with the next-page URL; a null selection gives null
        /// rows.
        /// </summary>
        private (IEnumerable<IReadOnlyList<string>> colonnes, string url) ReadJsonPageWithNext(string json)
        {
            (JToken selected, string url) = GetNoeudSelectedJson(json, this.structureXmlJson.XPathSelected, this.webServiceAccess.UrlSuivanteProprieteNom);
            return (selected is null ? null : ReadJsonRecords(selected), url);
        }

        /// <summary>Suppose que l'arborescence est homogène</summary>
        public static JToken GetNoeudSelectedJson(string json, string xpath)
        {
            return GetNoeudSelectedJson(json, xpath, null).selected;
        }

        /// <summary>Suppose que l'arborescence est homogène</summary>
        public static (JToken selected, string url) GetNoeudSelectedJson(string json, string xpath, string urlSuivanteProprieteNom)
        {
            // When xpath is null or empty the parsed root is returned as is, and the next URL is
            // read only when a path is given.
            JToken noeudInitial = JToken.Parse(json);
            var url = string.Empty;
            if (!string.IsNullOrEmpty(xpath))
            {
                if (!urlSuivanteProprieteNom.IsStringNullOrEmpty())
                {
                    // The next-page URL is read as a string property of the root token.
                    url = noeudInitial.Value<string>(urlSuivanteProprieteNom);
                }

                // The text before the first slash is skipped and empty segments are ignored, so
                // "/items" and "/items/" both give the single step items.
                foreach (var projection in xpath.Split('/').Skip(1).Where(a => string.IsNullOrEmpty(a) == false))
                {
                    // A step matches the first direct child that is a property with that name or a
                    // plain value equal to it, using ordinal, case-sensitive equality.
                    noeudInitial = noeudInitial.Children().FirstOrDefault(a => string.Equals(((a as JValue)?.Value ?? (a as JProperty)?.Name)?.ToString(), projection));
                    if (noeudInitial is null)
                    {
                        return (null, url);
                    }
                }

                // A matched property is replaced by its value: for {"items":[...]} and "/items"
                // the property items gives its array, while a matched array is kept.
                if (noeudInitial is not JArray)
                {
                    noeudInitial = noeudInitial.First;
                }
            }

            return (noeudInitial, url);
        }

        /// <summary>
        /// Walks a token and adds the dotted path of each leaf, skipping property paths already
        /// present regardless of case.
        /// </summary>
        private static void CollectJsonPaths(ICollection<string> colonnes, JToken token, string propriete)
        {
            if (token is JArray tokens)
            {
                // When every element has children, all are walked with the same prefix, so keys
                // found only in later objects are added too; otherwise only the first element is
                // used. An empty array passes All and adds nothing.
                if (tokens.All(a => a.Children().Count() > 0))
                {
                    foreach (JToken jToken in token)
                    {
                        CollectJsonPaths(colonnes, jToken, propriete);
                    }
                }
                else
                {
                    CollectJsonPaths(colonnes, tokens.First, propriete);
                    return;
                }
            }
            else if (token is JProperty property)
            {
                // Nested names join with dots: property x under prefix info gives info.x.
                var p = (string.IsNullOrEmpty(propriete) ? string.Empty : propriete + ".") + property.Name;
                // A property whose value has children is walked further; a property with a leaf or
                // empty value becomes a column.
                if (token.Children().Any(a => a.Children().Any()))
                {
                    foreach (JToken jToken in token)
                    {
                        CollectJsonPaths(colonnes, jToken, p);
                    }
                }
                else if (!colonnes.Contains(p, StringComparer.OrdinalIgnoreCase))
                {
                    colonnes.Add(p);
                    return;
                }
            }
            else if (token is JValue)
            {
                // A bare value has no name, so its column is built from the prefix and the
                // translated rs_Champ text, passed with the existing names to
                // NomHelper.NouveauNom.
                var propriete2 = NomHelper.NouveauNom(colonnes, (string.IsNullOrEmpty(propriete) ? string.Empty : propriete + ".") + Traduction.rs_Champ, false);
                colonnes.Add(propriete2);
            }
            else
            {
                // Objects and other containers pass each child on with the same prefix.
                foreach (JToken jToken in token)
                {
                    CollectJsonPaths(colonnes, jToken, propriete);
                }
            }
        }

        /// <summary>
        /// Flattens a selected JSON node into rows of string values, walking children in document
        /// order.
        /// </summary>
        internal static IEnumerable<List<string>> ReadJsonRecords(JToken noeud)
        {
            return ExpandJsonRecords(noeud, new List<string>());
        }

        private static IEnumerable<List<string>> ExpandJsonRecords(JToken noeud, List<string> valeurs)
        {
            switch (noeud)
            {
                // Each array element expands with the same leading values and the rows are
                // concatenated: [1,2] gives the rows [1] and [2].
                case JArray tokens:
                    return JsonArrayRecords(tokens, valeurs);
                // The first child continues the current row; each later child is expanded alone
                // and joined on. For {"a":1,"b":[2,3]} the rows are [1,2] and [1,3].
                case JContainer container:
                {
                    List<List<string>> copie = null;
                    var premier = true;
                    foreach (JToken jToken in container.Children())
                    {
                        if (premier)
                        {
                            copie = ExpandJsonRecords(jToken, valeurs).ToList();
                            premier = false;
                        }
                        else
                        {
                                var r = ExpandJsonRecords(jToken, new List<string>()).ToList();
                                // Two single rows are merged in place; any other shape goes
                                // through the cross join, so a later child that yields no rows
                                // makes the join empty.
                                if (copie.Count == 1 && r.Count == 1)
                                {
                                    copie[0].AddRange(r[0]);
                                }
                                else
                                {
                                    copie = CrossJoinRecords(copie, r).ToList();
                                }
                        }
                    }

                    if (copie is null || copie.Count == 0)
                    {
                        // A container without children, or whose children give no row (an empty
                        // array), still fills its column with an empty string.
                        copie = new List<List<string>> { valeurs.ToList() };
                        copie[0].Add(string.Empty);
                    }

                    return copie;
                }
                case JValue value:
                {
                    // The leading values are copied, so the caller's list is not changed by the
                    // append; the value is turned to text by ToSecureString with string.Empty.
                    List<string> copie = valeurs.ToList();
                    copie.Add(value.Value.ToSecureString(string.Empty));
                    return copie.ToEnumerable();
                }
                default:
                    // Any token that is not an array, container or value is rejected with an
                    // exception.
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Lazy: each element is expanded only when its rows are requested.
        /// </summary>
        private static IEnumerable<List<string>> JsonArrayRecords(JArray tokens, List<string> valeurs)
        {
            foreach (JToken jToken in tokens)
            {
                foreach (var jTokenValeurs in ExpandJsonRecords(jToken, valeurs))
                {
                    yield return jTokenValeurs;
                }
            }
        }

        /// <summary>
        /// Pairs every left row with every right row, left-major, copying the left row each time: 2
        /// rows by 3 rows give 6 rows.
        /// </summary>
        internal static IEnumerable<List<string>> CrossJoinRecords(IReadOnlyList<List<string>> noeudValeurs, IReadOnlyList<List<string>> noeuds)
        {
            foreach (List<string> noeudValeur in noeudValeurs)
            {
                foreach (List<string> noeud in noeuds)
                {
                    List<string> copie = noeudValeur.ToList();
                    copie.AddRange(noeud);
                    yield return copie;
                }
            }
        }

        /// <summary>
        /// Column names for XML pages are dotted local-name paths that start with the selected
        /// element's own name.
        /// </summary>
        private List<string> ReadXmlColumns(string xml)
        {
            var noeudSelecteds = GetNoeudSelectedXml(xml, this.structureXmlJson.XPathSelected);
            List<string> colonnes = new List<string>();
            CollectXmlPaths(colonnes, noeudSelecteds, string.Empty);
            return colonnes;
        }

        /// <summary>
        /// An XML page always yields exactly one row, built from the whole selected element.
        /// </summary>
        private (IEnumerable<IReadOnlyList<string>> colonnes, string url) ReadXmlPageWithNext(string xml, IReadOnlyCollection<string> colonnesOrdonnees, IReadOnlyDictionary<string, int> dico)
        {
            (XElement selected, string url) = GetNoeudSelectedXml(xml, this.structureXmlJson.XPathSelected, this.webServiceAccess.UrlSuivanteProprieteNom);
            IEnumerable<IReadOnlyList<string>> noeud = XmlRecords(selected, colonnesOrdonnees, dico);
            return (noeud, url);
        }

        /// <summary>
        /// Copies an element tree keeping only local names, so namespaced and plain names give the
        /// same column paths.
        /// </summary>
        private static XElement CloneXmlElementLocal(XElement xe)
        {
            // Clone current element without namespace and prefix.
            XElement xNew = new XElement(xe.Name.LocalName);
            // Also copy attributes in case you need those too.
            foreach (XAttribute a in xe.Attributes().Where(a => a.IsNamespaceDeclaration == false))
            {
                // Namespace declarations are dropped; other attributes keep only their local name
                // and value.
                xNew.Add(new XAttribute(a.Name.LocalName, a.Value));
            }

            // recursive steps.
            if (!xe.HasElements)
            {
                // A leaf keeps its text; an element with children keeps only its child elements,
                // so text between them is not copied.
                xNew.Value = xe.Value;
            }
            else
            {
                xNew.Add(xe.Elements().Select(x => CloneXmlElementLocal(x)));
            }

            return xNew;
        }

        public static XElement GetNoeudSelectedXml(string xml, string xpath)
        {
            return GetNoeudSelectedXml(xml, xpath, null).selected;
        }

        /// <summary>
        /// Parses the XML, walks xpath by local names, and returns a namespace-free copy of the
        /// node reached together with the next-page URL.
        /// </summary>
        public static (XElement selected, string url) GetNoeudSelectedXml(string xml, string xpath, string urlSuivanteProprieteNom)
        {
            XElement noeudInitial = XElement.Parse(xml);
            var url = string.Empty;
            if (!string.IsNullOrEmpty(xpath))
            {
                if (!urlSuivanteProprieteNom.IsStringNullOrEmpty())
                {
                    // The URL is the ref attribute of the element found by local name; it is null
                    // when the element or the attribute is absent.
                    url = noeudInitial.XPathSelectElement($"/*[local-name() = '{urlSuivanteProprieteNom}']")?.Attribute("ref")?.Value;
                }

                // As in the JSON variant, the text before the first slash is skipped, so steps
                // start at the root's children.
                foreach (var projection in xpath.Split('/').Skip(1).Where(a => string.IsNullOrEmpty(a) == false).ToList())
                {
                    var g = noeudInitial.Elements().Where(a => string.Equals(a.Name.LocalName, projection)).ToList();
                    // A step descends only when exactly one child has that local name.
                    if (g.Count == 1)
                    {
                        noeudInitial = g[0];
                    }
                    else
                    {
                        // With zero or several matches the current element becomes the container:
                        // its attributes and children of other names are removed and the walk
                        // stops. For <r><item/><item/><meta/></r> and "/item", r keeps its two
                        // item children; with no match it keeps none.
                        noeudInitial.RemoveAttributes();
                        foreach (XElement r in noeudInitial.Elements().Where(a => string.Equals(a.Name.LocalName, projection) == false).ToList())
                        {
                            r.Remove();
                        }

                        break;
                    }
                }
            }

            // Returning the clone means the column and record code only ever sees local names.
            return (CloneXmlElementLocal(noeudInitial), url);
        }

        /// <summary>
        /// Adds element.attribute for each attribute, the element's own path when it has
        /// attributes, and the path of each leaf element. For &lt;r&gt;&lt;item
        /// id="1"&gt;x&lt;/item&gt;&lt;/r&gt; the columns are r.item.id and r.item; r gets none
        /// since it has no attributes.
        /// </summary>
        private static void CollectXmlPaths(ICollection<string> colonnes, XElement element, string propriete)
        {
            var elements = element.Elements().ToList();
            var attributes = element.Attributes().ToList();

            var p = (string.IsNullOrEmpty(propriete) ? string.Empty : propriete + ".") + element.Name.LocalName;
            if (elements.Count != 0 || attributes.Count != 0)
            {
                foreach (XAttribute attribute in attributes)
                {
                    var stringValue = p + "." + attribute.Name.LocalName;
                    if (!colonnes.Contains(stringValue, StringComparer.OrdinalIgnoreCase))
                    {
                        colonnes.Add(stringValue);
                    }

                    if (!colonnes.Contains(p))
                    {
                        colonnes.Add(p);
                    }
                }

                foreach (XElement elem in elements)
                {
                    CollectXmlPaths(colonnes, elem, p);
                }
            }
            else if (!colonnes.Contains(p, StringComparer.OrdinalIgnoreCase))
            {
                colonnes.Add(p);
            }
        }

        /// <summary>
        /// Builds one row for the whole selected element, with one slot per column.
        /// </summary>
        private static IEnumerable<IReadOnlyList<string>> XmlRecords(XElement element, IReadOnlyCollection<string> champs, IReadOnlyDictionary<string, int> dico)
        {
            var record = new string[champs.Count];
            FillXmlRecord(record, dico, element, string.Empty);
            yield return record;
        }

        /// <summary>
        /// Follows the same paths as CollectXmlPaths to find each value's slot. Repeated elements
        /// share a path, so the last one written stays: two item elements with id 1 and 2 leave 2
        /// under r.item.id.
        /// </summary>
        private static void FillXmlRecord(string[] record, IReadOnlyDictionary<string, int> dico, XElement element, string stringAvant)
        {
            var elements = element.Elements().ToList();
            var attributes = element.Attributes().ToList();

            var stringDeLInstant = (string.IsNullOrEmpty(stringAvant) ? string.Empty : stringAvant + ".") + element.Name.LocalName;
            if (elements.Count != 0 || attributes.Count != 0)
            {
                foreach (XAttribute attribute in attributes)
                {
                    var string1 = stringDeLInstant + "." + attribute.Name.LocalName;
                    // A path that is not a column from the first stream is skipped. The
                    // dictionary ignores case, so the lookup matches names collected with that
                    // comparer.
                    if (dico.TryGetValue(string1, out var indexAttribut))
                    {
                        record[indexAttribut] = attribute.Value;
                    }

                    if (dico.TryGetValue(stringDeLInstant, out var indexElement))
                    {
                        // An element with attributes also stores its Value, which joins the text
                        // of all its descendants.
                        record[indexElement] = element.Value;
                    }
                }

                foreach (XElement elem in elements)
                {
                    FillXmlRecord(record, dico, elem, stringDeLInstant);
                }
            }
            else if (!string.IsNullOrEmpty(element.Value) && dico.TryGetValue(stringDeLInstant, out var indexFeuille))
            {
                // Empty leaves leave their slot null.
                record[indexFeuille] = element.Value;
            }
        }

        /// <summary>
        /// Builds a grid whose first row holds the column names, followed by the preview rows of
        /// ReadTableInfo(15).
        /// </summary>
        private RetourAvecErreur<List<List<object>>> ReadTableRows()
        {
            RetourAvecErreur<InfoGetDonnees> donnees = this.ReadTableInfo(15);
            if (!donnees.IsOperationReussie)
            {
                return donnees.ToRetour<List<List<object>>>();
            }

            List<List<object>> lignes = new List<List<object>>();
            InfoGetDonnees info = donnees.Retour;
            if (info != null)
            {
                lignes.Add(Enumerable.ToList<object>(info.Colonnes));
                foreach (object[] ligne in info.Donnees)
                {
                    lignes.Add(ligne.ToList());
                }
            }

            return lignes;
        }

        #region override
        /// <summary>
        /// Makes one Dimension field per column of the preview, with an identifier generated from
        /// the table prefix plus the column name against a fresh Modele. When the preview fails,
        /// the empty list is what is returned.
        /// </summary>
        internal override RetourAvecErreur<List<Champ>> ReadColumns(Table tableDonnees)
        {
            var r = new List<Champ>();
            RetourAvecErreur<InfoGetDonnees> donnees = this.ReadTableInfo(15);
            if (donnees.IsOperationReussie)
            {
                Modele instant = new();
                foreach (var titre in donnees.Retour.Colonnes)
                {
                    r.Add(new Champ(GenerateurIdentifiant.GenererIdentifiant<IChampBase>(instant, false, tableDonnees.GetPrefixeIdentifiant() + titre), titre, null, tableDonnees, EnumQualification.Dimension));
                }
            }

            return r;
        }

        /// <summary>
        /// The model applies only if the structure validates and the fields match the model's local
        /// table fields one for one: same count and, at each position, the same name compared
        /// case-sensitively.
        /// </summary>
        internal override bool AppliquerModele(List<Champ> champs, ModeleFichier modeleFichier)
        {
            RetourAvecErreur validation = this._Structure.ValiderChampsEtSyntaxeVariables();
            if (!validation.IsOperationReussie)
            {
                return false;
            }

            List<Champ> champsModele = modeleFichier.GetTableLocale().Champs.OfType<Champ>().ToList();
            if (champs.Count != champsModele.Count)
            {
                return false;
            }

            for (var i = 0; i < champs.Count; i++)
            {
                Champ champ = champs[i];
                Champ champsModeleDeLInstant = champsModele[i];
                if (champ.Nom != champsModeleDeLInstant.Nom)
                {
                    return false;
                }
            }

            return true;
        }

        internal override RetourAvecErreur<InfoGetDonnees> GetInfoAt(int nbLigneMax = -1)
        {
            return this.ReadTableInfo(nbLigneMax);
        }

        /// <summary>
        /// Returns the header row plus at most 15 data rows from ReadTableRows.
        /// </summary>
        internal override RetourAvecErreur<List<List<object>>> ReadAllRows()
        {
            return this.ReadTableRows();
        }

        internal override RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> GetListEnregistrement(IReadOnlyList<Champ> champs, Func<EnumEtatExecution> arretDemande, ModeleFichier modeleFichier, int limitCount = -1)
        {
            // The limit goes through the cached getter; records are then built from the table rows
            // by the base InterneGetEnregistrements.
            RetourAvecErreur<IDonneesTable> donnees = this.GetTableDonnee(true, limitCount);
            return donnees.IsOperationReussie == false
                ? donnees.ToRetour<IEnumerable<RetourAvecListErreur<Enregistrement>>>()
                : RetourAvecErreurHelper.Create(this.InterneGetEnregistrements(donnees.Retour, arretDemande, champs));
        }

        /// <summary>
        /// Computed once from ReadTableInfo(-1); a failure is returned without being cached, so the
        /// next call reads again.
        /// </summary>
        internal override RetourAvecErreur<int> CountRows()
        {
            if (!this.cachedRowCount.HasValue)
            {
                RetourAvecErreur<InfoGetDonnees> retour = this.ReadTableInfo(-1);
                if (!retour.IsOperationReussie)
                {
                    return retour.ToRetour<int>();
                }

                // The count is the length of the row array that ReadTableInfo returned.
                this.cachedRowCount = retour.Retour.Donnees.Length;
            }
            return this.cachedRowCount.Value;
        }
        #endregion override
    }
}
