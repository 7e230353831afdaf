namespace MyBuilder.Engine.Moteur
{
    /// <summary>
    /// Membre du tableau que sa pièce manquante porte, écrit depuis ses appelants.
    /// </summary>
    public sealed partial class Tableau
    {
        /// <summary>
        /// Indique si la profondeur « sparadrap » du tableau croisé prend le total en cours ; la construction qui le
        /// décide n'est pas dans l'instantané, il reste faux tant qu'elle ne le pose pas.
        /// </summary>
        public bool IsSparadrapProfondeurTableauCroisePrendTotal { get; internal set; }
    }
}
