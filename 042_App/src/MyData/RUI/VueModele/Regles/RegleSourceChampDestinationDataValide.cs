/*
 * Validates where a destination field takes its data. A field with a source must find that source
 * in the model. A table source is matched by table identifier and field SQL name. Any other source
 * is matched by identifier in the destination field tree. A field without a source must instead
 * have a formula that the interpreter accepts.
 */
namespace MyData.RUI.VueModele.Regles;

using MyData.BI.Classe;
using MyData.RUI.VueModele.Interface;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using GalroVik.FW.Helper;
using System.Linq;

public sealed class RegleSourceChampDestinationDataValide : RegleBase
{
    private readonly Champ _parent;
    private readonly ConstructionModeleVM _constructionModeleVM;

    public RegleSourceChampDestinationDataValide(Champ parent, ConstructionModeleVM constructionModeleVM)
    {
        this._parent = parent;
        this._constructionModeleVM = constructionModeleVM;
    }

    protected override void InternalVerifier()
    {
        // These defaults are kept when every lookup succeeds.
        this.IsRespected = true;
        this.Description = string.Empty;

        // S'il y a une source definit , la destination est vide a l'init vérifier que le champ destination existe bien dans les tables successeurs de la source
        if (this._parent.ChampSource != null)
        {
            if (this._parent.ChampSource.Owner is Table tableSource)
            {
                // The table is matched by identifier, not by alias.
                TableVM? tableVM = this._constructionModeleVM.GetTableVMs().FirstOrDefault(x => x.ObjetBinded.Identifiant == tableSource.Identifiant);
                if (tableVM != null)
                {
                    // The table's fields go through the same filter as CreateChampVM with false.
                    // The source is then matched by SQL name, so a field the filter removes counts
                    // as missing.
                    ChampTableVM? ChampBaseTableBaseVM = ChampTableFilters.CreateChampVM(tableVM.Champs!, false)
                        .OfType<ChampTableVM>()
                        .Where(x => x.ObjetBinded.NomSQL == this._parent.ChampSource.NomSQL)
                        .FirstOrDefault();

                    if (ChampBaseTableBaseVM == null)
                    {
                        this.IsRespected = false;
                        this.Description = string.Format(Traduction.rs_TableXContientPasChampY, tableVM.Alias, this._parent.ChampSource.NomSQL);
                        return;
                    }
                }
                else
                {
                    // The source table is not part of this model at all.
                    this.IsRespected = false;
                    this.Description = string.Format(Traduction.rs_AucuneTableModeleXNeContientChampY, this._constructionModeleVM.NomComplet, this._parent.ChampSource.NomSQL);
                    return;
                }
            }
            else
            {
                // A source that is not owned by a table is looked up by identifier among all
                // destination fields, including nested ones.
                ChampBaseDestinationBaseVM? ChampDestinationVM = this._constructionModeleVM.ChampsDestinations.EnumererArbreChamp().GetByIdentifiant(this._parent.ChampSource.Identifiant);
                if (ChampDestinationVM == null)
                {
                    this.IsRespected = false;
                    this.Description = string.Format(Traduction.rs_ModeleXContienPasChampY, this._constructionModeleVM.NomComplet, this._parent.ChampSource.NomSQL);
                    return;
                }
            }
            // A field with a source never has its formula checked.
            return;
        }

        // Sinon vérifier que la destination est valide
        bool isModeleAvecSql = this._constructionModeleVM.ObjetBinded.IsTraductionSQLPossible(EnumTypeExecution.Execution);

        // The formula is validated for execution. The check is told whether the model can be
        // translated to SQL, and the fields of the parent's owner are used for identifiers.
        IRetourAvecErreur retour = Interpreteur.IsFormuleValide(this._parent.TexteFormule, new ContainerGenerateurIdentifiantChamp(this._parent.Owner), this._constructionModeleVM.ProjetDataDC.ObjetBinded as IReadOnlyTableCorrespondanceOwner, isModeleAvecSql, EnumTypeExecution.Execution);
        this.IsRespected = retour.IsOperationReussie;
        this.Description = !this.IsRespected ? retour.MessageErreur : string.Empty;
    }
}
