using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.Commun.Regle;
using MyTranslation.FW.MyEnum;

internal sealed partial class ChampMaskEditorVM
{
    /// <summary>
    /// The wizard of a local source, on its file model: the builder's worker runs its reads, and the source's name must
    /// stay unique among the other sources.
    /// </summary>
    internal ChampMaskEditorVM(ReportVM reportVM, ManagerProjetBuilder managerProjetBuilder, SourceLocale sourceLocale, EnumLangue langue, bool isCreation)
        : base(sourceLocale.ModeleFichier, null, langue, null, null, isCreation)
    {
        m_worker = reportVM.BuilderDC.GetContexteExecution();
        m_managerProjetBuilder = managerProjetBuilder;
        m_sourceLocale = sourceLocale;
        NomUnique = new NomUniqueDansListe(() => ConfigurationVM.Nom, managerProjetBuilder.GetSources().Where(source => source != sourceLocale).Select(source => source.Nom).ToList());
        Regles.Add(NomUnique);
    }
}
