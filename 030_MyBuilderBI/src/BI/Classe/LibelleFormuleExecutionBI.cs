using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Read-only snapshot of a label formula: values are copied once at construction and not
    /// refreshed.
    /// </summary>
    public sealed class LibelleFormuleExecutionBI : IFormuleExecutionBI<LibelleFormule>
    {
        public LibelleFormuleExecutionBI(LibelleFormule libelle, string nom)
        {
            FormuleBI = libelle;
            Name = nom;
            Identifiant = libelle.Identifiant;
            FormuleTelbeZa = libelle.FormuleTelbeZa;
            Calcul = libelle.Calcul;
            Type = libelle.Type;
        }

        #region IFormuleExecutionBI Members

        public LibelleFormule FormuleBI { get; }

        /// <summary>
        ///     Le nom du champ
        /// </summary>
        public string Name { get; }

        /// <summary>
        ///     Retourne un identifiant unique qui est propre au champ MyBI
        /// </summary>
        public string Identifiant { get; }

        public FormuleBase FormuleTelbeZa { get; }

        /// <summary>
        ///     Calcul effectue lors de l'interrogation de la base de donnée
        /// </summary>
        public EnumCalcul Calcul { get; }

        /// <summary>
        ///     Le type du champ
        /// </summary>
        public EnumChamp Type { get; }

        /// <summary>
        /// Labels are never aggregated; the setters below do nothing by design.
        /// </summary>
        public EnumAgregation Agregation => EnumAgregation.Aucune;


        public void SetAgregation(EnumAgregation agreg)
        {
            // on ne peut pas modifier l'agregation du champ lié, donc rien à faire...
        }

        public void SetCalculInterne()
        {
            // on ne peut pas modifier le calcul du champ lié, donc rien à faire...
        }

        #endregion
    }
}
