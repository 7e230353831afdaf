using System.Collections.Generic;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les valeurs d'un attribut telles qu'une formule les lit pour un utilisateur : les siennes, ou celles
    /// d'un de ses groupes (nommé).
    /// </summary>
    public sealed class AttributExecution
    {
        public AttributExecution(IEnumerable<ValeurAttribut> valeurs, bool isGroupe, string nomGroupe)
        {
            Valeurs = valeurs as List<ValeurAttribut> ?? [.. valeurs];
            IsGroupe = isGroupe;
            NomGroupe = nomGroupe;
        }

        public List<ValeurAttribut> Valeurs { get; }

        /// <summary>Vrai quand les valeurs viennent d'un groupe de l'utilisateur.</summary>
        public bool IsGroupe { get; }

        public bool IsAttributGroupe => IsGroupe;

        public string NomGroupe { get; }

        public string Groupe => NomGroupe;
    }
}
