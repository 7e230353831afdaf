using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Regle;
using System.Collections.Generic;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Vue modèle de champ calculé de modèle
    /// </summary>
    public sealed class ChampCalculedVM : ChampComplementVM, IChampCalculeModele
    {
        #region Constructeurs

        internal ChampCalculedVM(ChampCalculed champCalculed, ComplementModeleVM complementModeleVM, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur)
            : base(champCalculed, complementModeleVM, selecteur)
        {
            // The multi-query rule receives the owning model; if the owner is not a Modele, it
            // receives null.
            this._regleChampHote = new RegleChampCalculedMultiRequete(this.ObjetBinded, this.ObjetBinded.Owner as Modele);
            this.Regles.Add(this._regleChampHote);
        }

        #endregion

        private readonly RegleBase _regleChampHote;

        #region ObjetBinded

        /// <summary>
        /// Champ host calculé
        /// </summary>
        public override ChampCalculed ObjetBinded
        {
            get
            {
                return (ChampCalculed)base.ObjetBinded;
            }
        }

        #endregion

        /// <summary>
        /// Détermine si le champ est un champ calculé de Modèle
        /// </summary>
        public bool IsChampCalculedModele
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Modifie le nom du champ, ainsi que les traductions
        /// </summary>
        /// <param name="nom"></param>
        /// <param name="traductions"></param>
        public void MetreAJourNomEtTraductions(string nom, Dictionary<string, string> traductions)
        {
            // Translations are stored before the name is set, so the translation lookup below can
            // read them.
            this.ObjetBinded.SetTraductions(traductions);
            string? idLangue = null;
            SourceReportProjetBase? sourceReport = this.ComplementModeleVM.GetSourceReport() as SourceReportProjetBase;
            if (sourceReport != null)
            {
                idLangue = sourceReport.GetIdLangue();
            }
            // With no report source or no language id, the given name is used as it is.
            if (string.IsNullOrEmpty(idLangue))
            {
                this.Nom = nom;
            }
            else
            {
                // The untranslated name is kept, and the displayed name becomes the translation
                // for the current language; the given name is passed to GetTraduction as well.
                this.ObjetBinded.NomAvantTraduction = nom;
                this.Nom = this.ObjetBinded.GetTraduction(idLangue, (this.ComplementModeleVM.ObjetBinded.Modele as Modele)?.GetProjet()?.InternationalisationProjet, nom);
            }
        }

        #region IAgregateConteneur

        /// <summary>
        /// Transforme la valeur du champ, grace à l'agregation spécifiée en paramètre
        /// </summary>
        /// <param name="agregation">Méthode d'aggregation à appliquer</param>
        public void SetAgregation(EnumAgregation agregation)
        {
            // The aggregation is written to the model object only; no property change is raised
            // here.
            this.ObjetBinded.Agregation = agregation;
        }

        #endregion

        /// <summary>
        /// Determine la Formule avec le nom du champs.
        /// </summary>
        /// <param name="formule">formule avec des champs</param>
        /// <param name="langue">langue du formule</param>
        public override void SetFormuleAvecNomChamp(string formule, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            // The hosting rule is re-checked after each formula change so validation reflects the
            // new formula at once; this also applies to SetFormuleAvecIdentifiant.
            base.SetFormuleAvecNomChamp(formule, langue);
            this._regleChampHote.Verifier();
        }

        /// <summary>
        /// Determine la Formule avec l'identifiant du champs.
        /// </summary>
        /// <param name="formule">formule avec des identifiants</param>
        /// <param name="langue">langue du formule</param>
        public override void SetFormuleAvecIdentifiant(string formule, MyTranslation.FW.MyEnum.EnumLangue langue)
        {
            base.SetFormuleAvecIdentifiant(formule, langue);
            this._regleChampHote.Verifier();
        }

        /// <summary>
        /// Modifier la qualification du champ
        /// </summary>
        /// <param name="qualification">Qualification à appliquer au champ</param>
        internal void SetQualification(EnumQualification qualification)
        {
            this.ObjetBinded.Qualification = qualification;
            OnPropertyChanged(_QualificationName);
        }
    }
}
