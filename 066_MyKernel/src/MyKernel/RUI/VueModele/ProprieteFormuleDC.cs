/*
 * Edits the text of one formula property and supplies the formula editor with completion data. The
 * text lives in a single TexteFormule built with the given language. The Formule setter and
 * SetTexteFormule both pass the new text through SetTexte, using the IdentifiantVersIdentifiantNom
 * direction and the stored identifier generator, and then raise MiseAJourChamp so listeners can
 * refresh. Completion draws on a copy of the elements given at construction and on one
 * CompletionContextuelZone created with an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur;
using MyKernel.RUI.Commun;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW.MyEnum;

namespace MyKernel.RUI.VueModele
{
    public class ProprieteFormuleDC : FormuleModifierBaseDC
    {
        #region Variables

        private readonly ContainerGenerateurIdentifiantChamp _GenerateurIdentifiantChamp;
        private readonly List<IDescriptionNommed> _ElementsPourCompletion;

        private readonly CompletionContextuelZone _CompletionContextuelsZone;
        private EventHandler? _MiseAJourChamp;

        private readonly TexteFormule _TexteFormule;
        private int _PositionSelectionInitiale;

        #endregion Variables

        #region Constructors

        public ProprieteFormuleDC(string texteForumle, EnumLangue langue, IEnumerable<IDescriptionNommed> elementsPourCompletion, ContainerGenerateurIdentifiantChamp generateurIdentifiantChamp)
        {
            _GenerateurIdentifiantChamp = generateurIdentifiantChamp;

            _TexteFormule = new TexteFormule(texteForumle, langue);
            // The sequence is copied into a list once, so GetElementsCompletion never enumerates
            // the caller's sequence again.
            _ElementsPourCompletion = elementsPourCompletion.ToList();

            CompletionContextuels = new List<CompletionContextuelBase>();
            _CompletionContextuelsZone = new CompletionContextuelZone(this, new List<string>());
            // After construction the zone is the only entry in the list, and GetCompletionZone
            // returns this same instance.
            CompletionContextuels.Add(GetCompletionZone());
        }

        #endregion Constructors

        #region Property

        internal CompletionContextuelZone GetCompletionZone()
        {
            return _CompletionContextuelsZone;
        }

        #endregion Property

        public override IEnumerable<IDescriptionNommed> GetElementsCompletion()
        {
            return _ElementsPourCompletion;
        }

        /// <summary>
        /// When the product check is true, formulas flagged as calculations are filtered out;
        /// otherwise every formula from FormuleBIHelper is offered.
        /// </summary>
        public override IEnumerable<EnumFormule> FormulesAllowed => EnumProduitHelper.GetIsDataAndCo(EditeurRUI.Produit) ? FormuleBIHelper.GetToutesFormules().Where(f => !f.IsFormuleCalcul()) : FormuleBIHelper.GetToutesFormules();

        public event EventHandler? MiseAJourChamp
        {
            add => _MiseAJourChamp += value;
            remove => _MiseAJourChamp -= value;
        }

        private void MiseAJourClient()
        {
            _MiseAJourChamp?.Invoke(this, EventArgs.Empty);
        }

        #region IClient

        public override string Formule
        {
            get => _TexteFormule.TexteOrigine;
            set
            {
                // Because the new value is compared with TexteOrigine, assigning the same text
                // does no translation and raises no MiseAJourChamp.
                if (value == _TexteFormule.TexteOrigine)
                {
                    return;
                }

                // The current language is kept; only SetTexteFormule can change it.
                _TexteFormule.SetTexte(value, _TexteFormule.Langue, EnumSensTraductionChamp.IdentifiantVersIdentifiantNom, _GenerateurIdentifiantChamp);
                MiseAJourClient();
            }
        }

        public override int PositionSelectionInitiale
        {
            get => _PositionSelectionInitiale;
            set => _PositionSelectionInitiale = value;
        }

        public override EnumLangue Langue => _TexteFormule.Langue;

        /// <summary>
        /// Unlike the Formule setter, this has no equality check, so it always rewrites the text
        /// and notifies, even when neither formula nor language has changed.
        /// </summary>
        internal void SetTexteFormule(string formule, EnumLangue langue)
        {
            _TexteFormule.SetTexte(formule, langue, EnumSensTraductionChamp.IdentifiantVersIdentifiantNom, _GenerateurIdentifiantChamp);
            MiseAJourClient();
        }
        #endregion IClient
    }
}
