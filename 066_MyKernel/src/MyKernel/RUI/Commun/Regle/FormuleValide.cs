/*
 * Validation rule that checks the formula text of the bound field through the interpreter. The
 * check uses the field identifier provider, the correspondence table owner, the SQL translation
 * flag and the execution type given at construction. A failure marks the rule broken and wraps the
 * interpreter's error message in the translated description, while success clears the description.
 * VerifierFormuleChamp is virtual, so derived rules can change how a formula is checked.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyKernel.RUI.Commun.Regle
{
    public class FormuleValide<T> : RegleBase where T : Champ
    {
        protected readonly IProprieteChampCalculedVM<T> _Parent;

        protected readonly ContainerGenerateurIdentifiantChamp _FournisseurChamp;

        private readonly IReadOnlyTableCorrespondanceOwner _tableCorrespondanceOwner;

        protected readonly EnumTypeExecution _TypeExecution;

        protected readonly bool _IsTraductionSQLPossible;

        public FormuleValide(IProprieteChampCalculedVM<T> champ, ContainerGenerateurIdentifiantChamp fournisseur, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, bool isTraductionSQLPossible, EnumTypeExecution typeExecution)
        {
            _Parent = champ;
            _FournisseurChamp = fournisseur;
            _tableCorrespondanceOwner = tableCorrespondanceOwner;
            _TypeExecution = typeExecution;
            _IsTraductionSQLPossible = isTraductionSQLPossible;
        }

        protected override void InternalVerifier()
        {
            // Records this call with the timing manager.
            ChronometreManager.NouvelAppel(this, "InternalVerifier");
            IRetourAvecErreur retour = VerifierFormuleChamp(_Parent.ObjetBinded);
            if (!retour.IsOperationReussie)
            {
                IsRespected = false;
                Description = string.Format(MyTranslation.FW.Traduction.rs_FormuleInvalide0, retour.MessageErreur);
            }
            else
            {
                IsRespected = true;
                Description = string.Empty;
            }
        }

        /// <summary>
        /// Receives _Parent.ObjetBinded as it is at check time, so each verification reads the
        /// current formula text.
        /// </summary>
        protected virtual IRetourAvecErreur VerifierFormuleChamp(Champ champ)
        {
            return Interpreteur.IsFormuleValide(champ.TexteFormule, _FournisseurChamp, _tableCorrespondanceOwner, _IsTraductionSQLPossible, _TypeExecution);
        }
    }
}
