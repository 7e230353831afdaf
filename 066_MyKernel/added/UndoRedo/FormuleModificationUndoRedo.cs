using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.UndoRedo
{
    /// <summary>
    /// The change of a calculated field's formula from the formula editor: the field takes the editor's text, the
    /// type that the interpreted formula returns, and an SQL calculation when the model can translate the whole
    /// formula into SQL for this execution (else the engine calculates it); undo gives the three back.
    /// </summary>
    internal sealed class FormuleModificationUndoRedo : UndoRedoBase
    {
        private readonly IProprieteChampCalculedVM<Champ> _Champ;
        private readonly string _AncienneFormule;
        private readonly EnumLangue _AncienneLangue;
        private readonly EnumTypeComposeChampVM _AncienType;
        private readonly EnumCalcul _AncienCalcul;
        private readonly string _NouvelleFormule;
        private readonly EnumLangue _NouvelleLangue;
        private readonly EnumTypeComposeChampVM _NouveauType;
        private readonly EnumCalcul _NouveauCalcul;

        public FormuleModificationUndoRedo(IProprieteChampCalculedVM<Champ> champ, InterpreteurFormuleChampBaseDC interpreteur, FormuleBase formule, IModeleSource modele, EnumTypeExecution typeExecution)
        {
            _Champ = champ;
            _AncienneFormule = champ.TexteFormuleAvecIdentifiant;
            _AncienneLangue = champ.Langue;
            _AncienType = champ.Type;
            _AncienCalcul = champ.ObjetBinded.Calcul;
            _NouvelleFormule = interpreteur.FormuleColorised.Formule;
            _NouvelleLangue = interpreteur.Langue;
            _NouveauType = formule == null ? _AncienType : formule.TypeRetour.ConvertTypeToVM(champ.ObjetBinded.ReferentielLocalisation);
            _NouveauCalcul = formule == null ? _AncienCalcul
                : formule.IsFormuleEntierementCompatibleSQL(typeExecution, modele.IsTraductionSQLPossible(typeExecution)) ? EnumCalcul.SQL : EnumCalcul.Interne;
        }

        protected override void InternalDo() => Appliquer(_NouvelleFormule, _NouvelleLangue, _NouveauType, _NouveauCalcul);

        protected override void InternalUnDo() => Appliquer(_AncienneFormule, _AncienneLangue, _AncienType, _AncienCalcul);

        private void Appliquer(string formule, EnumLangue langue, EnumTypeComposeChampVM type, EnumCalcul calcul)
        {
            _Champ.ObjetBinded.Calcul = calcul;
            _Champ.SetFormuleAvecIdentifiant(formule, langue);
            _Champ.Type = type;
        }

        protected override bool InternalIsUtile() => _AncienneFormule != _NouvelleFormule || _AncienneLangue != _NouvelleLangue || _AncienType != _NouveauType || _AncienCalcul != _NouveauCalcul;

        public override string GetLibelle() => string.Format(MyTranslation.FW.Traduction.rs_ModifierChampX, _Champ.Nom);
    }
}
