/*
 * Prepares formula evaluation for a list of fields against a project and a database connection.
 * The constructor first checks whether any field is calculated. If none is, it returns early, and
 * the field-model dictionary, the calculator and the aggregation group list stay null. Otherwise
 * it builds one calculator entry per field from that field's execution formula and initializes the
 * calculator's quality with them. AggregationGroup holds per-group state: model, field, source
 * quality, field kind, the aggregation type from the group's definition, and a set of values
 * already visited.
 */
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur;

internal sealed partial class CalculationPipeline
{
    private const string NomCalculateur = "CalculateurETL";

    private readonly Projet project;
    private readonly ConnexionBaseDeDonnee connection;
    private readonly IReadOnlyList<Champ> fields;
    private readonly Dictionary<Champ, FormulaContext> fieldModels;
    private readonly bool hasCalculatedFields;
    private readonly Calculateur calculator;
    private readonly List<AggregationGroup> aggregationGroups;

    public CalculationPipeline(Projet projet, ConnexionBaseDeDonnee connexion, IReadOnlyList<Champ> champs)
    {
        project = projet;
        connection = connexion;
        fields = champs;
        // True as soon as one field passes IsChampCalcule; an empty list gives false.
        hasCalculatedFields = champs.Any(IsChampCalcule);

        // From here on, fieldModels, calculator and aggregationGroups stay null, so code that uses
        // them has to check hasCalculatedFields first.
        if (!hasCalculatedFields)
        {
            return;
        }

        fieldModels = new Dictionary<Champ, FormulaContext>();
        calculator = new Calculateur(false, NomCalculateur);

        var champsCalculateur = new List<ChampCalculateur>();

        // Every field gets an entry, not only the calculated ones, so the calculator sees the
        // whole field list by name.
        foreach (Champ champ in fields)
        {
            champsCalculateur.Add(new ChampCalculateur(ChampFormuleHelper.ToFormuleExecution(champ), champ, true, champ.Nom));
        }

        calculator.InitialiserQualite(champsCalculateur);
        aggregationGroups = new List<AggregationGroup>();
    }

    private readonly partial struct AggregationGroup
    {
        private readonly EnumChamp aggregationType;
        private readonly HashSet<object> visited;
        private readonly Modele model;
        private readonly Champ champ;
        private readonly EnumChamp fieldKind;
        private readonly EnumQualiteSourcePlage sourceQuality;

        public AggregationGroup(Modele modele, Champ champ, EnumQualiteSourcePlage qualiteSource, EnumChamp typeChamp)
        {
            model = modele;
            this.champ = champ;
            sourceQuality = qualiteSource;
            fieldKind = typeChamp;
            // The aggregation type is read from the definition returned by
            // GetDefinitionAgregation.
            aggregationType = GetDefinitionAgregation().TypeAvecAgregation;
            visited = new HashSet<object>();
        }
    }
}
