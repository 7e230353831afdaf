using System;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur;

namespace MyBuilder.BI.BI.Classe
{
    public sealed class LibelleFormule : IFormuleBI
    {
        private readonly ChampReport _champ;
        private readonly IChampOwner _report;
        private readonly TexteFormule _texteFormule;

        internal LibelleFormule(ChampReport champReport)
        {
            _champ = champReport;
            _report = champReport.Owner;
            _texteFormule = champReport.LibelleCalculed;
        }

        public LibelleFormule(IChampOwner report, TexteFormule text)
        {
            _report = report;
            _texteFormule = text;
        }

        #region IChampBase Members

        /// <summary>
        /// Fixed identifier shared by every label formula.
        /// </summary>
        public string Identifiant => "Libelle";

        #endregion

        #region IFormuleTelbeZa Members

        /// <summary>
        ///     Le type de retour de la formule
        ///     ATTENTION le type est indéfini si la formule n'est pas encore parsé
        /// </summary>
        public EnumChamp Type => FormuleTelbeZa?.TypeRetour ?? EnumChamp.Texte;

        #endregion

        #region IChampCalcule Members

        /// <summary>
        ///     Type de calcul de Champ
        /// </summary>
        public EnumCalcul Calcul => EnumCalcul.Interne;

        public FormuleBase FormuleTelbeZa { get; set; }

        /// <summary>
        ///     Fonction permettant de générer la formule partir du texteFormule
        /// </summary>
        /// <param name="tableCorrespondanceOwner"></param>
        public void GenererFormule(IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner)
        {
            // An empty label text leaves FormuleTelbeZa unchanged; an interpretation failure also
            // leaves it unchanged, with no error.
            if (!string.IsNullOrEmpty(_texteFormule.TexteOrigine))
            {
                // Number and date formats are used only when the owner is a ModeleFichier;
                // otherwise null is passed.
                var report = _report as ModeleFichier;
                // _report is null only if a null report was given to the public constructor; the
                // field's owner is then used.
                var reportParent = _report ?? _champ.Owner;
                var retour = Interpreteur.Interpreter(_texteFormule, false,
                    new ContainerGenerateurIdentifiantChamp(reportParent), reportParent, tableCorrespondanceOwner, report?.GetNumberFormatInfo(),
                    report?.GetDateTimeFormatInfo());
                if (retour.IsOperationReussie)
                {
                    FormuleTelbeZa = retour.Retour;
                }
            }
        }

        public object CalculerValeur(string nom)
        {
            // Builds a fresh snapshot each call, so it sees the formula as of that moment.
            return CalculateurHelper.CalculerValeur(new LibelleFormuleExecutionBI(this, nom), nom);
        }

        #endregion
    }
}
