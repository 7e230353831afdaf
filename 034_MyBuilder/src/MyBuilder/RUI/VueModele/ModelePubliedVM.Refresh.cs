namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ModelePubliedVM
    {
        /// <summary>
        /// The model was saved again: its name is shown anew and its description and obsolescence rules are checked again.
        /// </summary>
        internal void Rafraichir()
        {
            NotifyNomChanged();
            RegleDescription.VerifierAsync();
            RegleObsolete.Verifier();
        }
    }
}
