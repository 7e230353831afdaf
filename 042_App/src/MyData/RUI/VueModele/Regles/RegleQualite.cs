/*
 * Checks that the selected field or fields have a valid quality range. The check works with three
 * sources: a multi-field property, a multi-field editor, or a single destination field. The
 * helpers read the model range id and the field range id from whichever source was set. The result
 * of the static GetRetourAvecErreur is then copied into the rule.
 */
namespace MyData.RUI.VueModele.Regles
{
    using App.Views;
    using MyData.MyPersisteurMetier;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.BI.Persistance.Classe;
    using MyKernel.RUI.VueModele;
    using MyException.FW.Classe;
    using MyException.FW.Interface;
    using MyKernel.RUI.VueModele.Interface;

    /// <summary>
    /// Implémente la regle qui s'assure que chaque champCible sélectionné a bien une plage de Qualité valide.
    /// </summary>
    public sealed partial class RegleQualite : RegleBase
    {
        /// <summary>
        /// Exactly one of these three sources is set by each constructor. The helpers select their
        /// branch by testing the sources in this order.
        /// </summary>
        private readonly ProprieteMultiChampsVM? _champsDestinations;
        private readonly MultiChampEditorVM? _multiChampEditor;
        private readonly ChampDestinationVM? _championDestination;
        private readonly ProjetDataDC? _projetDC;
        private readonly Projet? _projet;
        private readonly Modele? _modele;
        private readonly PersistanceMySystemClientLecture? _persistance;

        internal RegleQualite(ProprieteMultiChampsVM championDestination, ProjetDataDC projetDC, Projet projet, Modele? modele, PersistanceMySystemClientLecture? persistance)
        {
            this._champsDestinations = championDestination;
            this._projetDC = projetDC;
            this._projet = projet;
            this._modele = modele;
            this._persistance = persistance;
        }

        internal RegleQualite(MultiChampEditorVM multiChampEditor, ProjetDataDC projetDC, Projet projet, Modele? modele, PersistanceMySystemClientLecture? persistance)
        {
            this._multiChampEditor = multiChampEditor;
            this._projetDC = projetDC;
            this._projet = projet;
            this._modele = modele;
            this._persistance = persistance;
        }

        internal RegleQualite(ChampDestinationVM championDestination, ProjetDataDC projetDC, Projet projet, Modele? modele, PersistanceMySystemClientLecture? persistance)
        {
            this._championDestination = championDestination;
            this._projetDC = projetDC;
            this._projet = projet;
            this._modele = modele;
            this._persistance = persistance;
        }

        protected override void InternalVerifier()
        {
            // The range ids are read only when quality is active. The property branch of
            // GetPlageIdModele depends on this check having confirmed a selected field.
            if (this.GetIsChampQualiteActif())
            {
                string? plageModeleId = this.GetPlageIdModele();
                string? plageChampId = this.GetPlageIdChamp();
                RetourAvecErreur erreur = GetRetourAvecErreur(plageModeleId, plageChampId, this._projetDC, this._projet, this._modele, this._persistance);

                // Both success and message come from the returned result unchanged.
                this.IsRespected = erreur.IsOperationReussie;
                this.Description = erreur.MessageErreur;
            }
            else
            {
                // When quality is inactive, the rule passes with no message.
                this.IsRespected = true;
                this.Description = string.Empty;
            }
        }

        /// <summary>
        /// Recupere si le ou champs à un plage de qualité définit
        /// </summary>
        private bool GetIsChampQualiteActif()
        {
            // With the property source, having no single selected field means inactive. The editor
            // source always counts as active.
            if (this._champsDestinations != null)
            {
                if (this._champsDestinations.SelectedChampUnique == null)
                    return false;
                else
                    return this._champsDestinations.SelectedChampUnique.ObjetBinded.QualiteIsDansPlage;
            }
            else if (this._multiChampEditor != null)
                return true;
            else
                return this._championDestination.ObjetBinded.QualiteIsDansPlage;
        }

        /// <summary>
        /// Recupère l'Id de la plage de qualité du Modele
        /// </summary>
        private string? GetPlageIdModele()
        {
            // With the editor source, the model range id is the identifier of the item selected in
            // ItemProjetSelector. It is null when nothing is selected.
            if (this._champsDestinations != null)
                return this._champsDestinations.SelectedChampUnique.ObjetBinded.QualitePlageModeleId;
            else if (this._multiChampEditor != null)
                return ((IVueModeleBase<ItemProjetBase>?)this._multiChampEditor.ItemProjetSelector.SelectedItem)?.ObjetBinded.Identifiant;
            else
                return this._championDestination.ObjetBinded.QualitePlageModeleId;
        }

        /// <summary>
        /// Recupère l'id de la plage de qualité du champ
        /// </summary>
        private string? GetPlageIdChamp()
        {
            if (this._champsDestinations != null)
                return this._champsDestinations.SelectedChampUnique?.ObjetBinded.QualitePlageChampId;
            else if (this._multiChampEditor != null)
                return (this._multiChampEditor.ChampSelector.SelectedItem as ChampDestinationVM)?.ObjetBinded.Identifiant;
            else
                return this._championDestination.ObjetBinded.QualitePlageChampId;
        }
    }
}
