namespace MyBuilder.Engine.Moteur
{
    /// <summary>
    /// La profondeur « sparadrap » du tableau croisé.
    /// </summary>
    public sealed partial class Tableau
    {
        /// <summary>
        /// Indique si la profondeur « sparadrap » du tableau croisé prend le total en cours : l'indicateur du tableau,
        /// IsEnabled, toujours vrai ici (MoteurCalculTotal compte de même un axe vide pour un niveau).
        /// </summary>
        public bool IsSparadrapProfondeurTableauCroisePrendTotal => IsEnabled;
    }
}
