using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// JSON and XML readers, JSON functions, LEAST, HEX and ISCHILD on plain input.
public class JsonXmlReaderAndFunctionTests
{
    [Theory]
    [InlineData(0, "42")]
    [InlineData(0, "\"x\"")]
    [InlineData(1, "{}\n{}")]
    [InlineData(1, "[]\n[1]")]
    public void Le_lecteur_json_accepte_une_valeur_seule_et_les_enregistrements_vides(int format, string json)
    {
        JsonStreamParser parser = new JsonStreamParser(null, null);
        parser.SetBuildDom(false);
        parser.SetInputFormat(format);
        Assert.Null(Record.Exception(() => parser.WriteText(json)));
    }

    [Fact]
    public void Json_extract_saute_les_elements_sans_membre_et_separe_les_noms_entre_crochets()
    {
        Assert.Equal("3,4", new JsonExtractFunction2().Invoke(new[] { "{\"c\":[{\"d\":3},{\"e\":1},{\"d\":4}]}", "$.c.d" }));
        Assert.Equal("5", new JsonExtractFunction2().Invoke(new[] { "{\"a\":{\"b\":5}}", "$['a']['b']" }));
    }

    [Fact]
    public void Json_sum_compte_les_index_jsonpath_depuis_zero()
    {
        const string json = "{\"a\":[1,2,4]}";
        Assert.Equal(3.0, new JsonSumFunction().Evaluate(null, new object[] { json, "$.a[0..1]" }));
        Assert.Equal("3", new JsonSumFunction2().Invoke(new[] { json, "$.a[0..1]" }));
    }

    [Fact]
    public void Json_sum_sans_plage_additionne_les_elements_du_chemin()
    {
        const string json = "{\"x\":[100],\"a\":[10,2.5,4]}";
        Assert.Equal(16.5, new JsonSumFunction().Evaluate(null, new object[] { json, "$.a" }));
        Assert.Equal("16.5", new JsonSumFunction2().Invoke(new[] { json, "$.a" }));
    }

    private sealed class TypedArgument : IFormula
    {
        private readonly int type;
        public TypedArgument(int type) { this.type = type; }
        public object Evaluate(FormulaEvaluationContext ctx, IResultSet rs) { return null; }
        public ResultDataType GetResultDataType(FormulaEvaluationContext ctx) { return new ResultDataType(type, 10, 10, 0); }
        public IFunction GetFunction(FormulaEvaluationContext ctx) { return null; }
        public bool ResultIsConstant() { return true; }
    }

    [Fact]
    public void Least_prend_le_type_de_plus_haute_priorite()
    {
        SqlFunctions.ItemList<IFormula> args = new SqlFunctions.ItemList<IFormula>();
        args.Add(new TypedArgument(ColumnInfo.DATA_TYPE_INTEGER));
        args.Add(new TypedArgument(ColumnInfo.DATA_TYPE_DECIMAL));
        Assert.Equal(ColumnInfo.DATA_TYPE_DECIMAL, new LeastFormula(null, args).GetResultDataType(null).DataType);
    }

    [Fact]
    public void Le_profil_global_lit_le_fichier_donne()
    {
        string path = IO.Path.GetTempFileName();
        try
        {
            IO.File.WriteAllText(path, "<MelmeTroGlobalProfile><Proxy_Server>hote &amp; co</Proxy_Server></MelmeTroGlobalProfile>");
            Assert.Equal("hote & co", new GlobalProfileLoader(path).GetSetting("proxy_server"));
        }
        finally
        {
            IO.File.Delete(path);
        }
    }

    [Fact]
    public void Le_lecteur_xml_garde_a_chaque_element_ses_attributs_et_ses_espaces_de_noms()
    {
        MarkupParser2 parser = new MarkupParser2(null, new object());
        parser.SetBuildTree(true);
        parser.WriteString("<r xmlns:n='u1'><a b/><c/></r>");
        Assert.Equal(1, parser.SelectNode("/r/a").Attributes.Count);
        Assert.Empty(parser.SelectNode("/r/c").Namespaces);

        MarkupParser reader = new MarkupParser(null, null);
        reader.SetBuildDom(true);
        reader.AppendText("<a x=b&amp;c/>");
        reader.SelectNode("/a");
        Assert.Equal("b&c", reader.GetAttribute("x"));
    }

    [Fact]
    public void Hex_ecrit_deux_chiffres_par_caractere()
    {
        Assert.Equal("0941", new HexFunction().Evaluate(null, new object[] { "\tA" }));
    }

    [Theory]
    [InlineData("/data", "/data/x", "true")]
    [InlineData("/data/x", "/data", "false")]
    [InlineData("/data", "/database", "false")]
    public void IsChildPath_teste_le_parametre_sous_l_attribut(string attribute, string path, string expected)
    {
        Assert.Equal(expected, new IsChildPath().Format(attribute, new[] { path }));
    }
}
