namespace MyBuilder.BI.Globale
{
    /// <summary>
    /// Clés de persistance des propriétés de liste et de listing (used by ProprieteListe and ProprieteListing):
    /// each key is its own name, the English one the key, the French one its Gray key.
    /// </summary>
    public static class NomBalise
    {
        public const string DefaultValueExpression = nameof(DefaultValueExpression);
        public const string ErrorMessage = nameof(ErrorMessage);
        public const string FormuleValeurParDefaut = nameof(FormuleValeurParDefaut);
        public const string HasFieldNameInZone = nameof(HasFieldNameInZone);
        public const string HasZoneNomChamp = nameof(HasZoneNomChamp);
        public const string IShowValueAll = nameof(IShowValueAll);
        public const string IShowValueEmpty = nameof(IShowValueEmpty);
        public const string IsActiverRecherche = nameof(IsActiverRecherche);
        public const string IsAfficheLibelleListing = nameof(IsAfficheLibelleListing);
        public const string IsAfficherValeurTout = nameof(IsAfficherValeurTout);
        public const string IsAfficherValeurVide = nameof(IsAfficherValeurVide);
        public const string IsAutoFilter = nameof(IsAutoFilter);
        public const string IsDistinct = nameof(IsDistinct);
        public const string IsFiltreAuto = nameof(IsFiltreAuto);
        public const string IsMultipleSelection = nameof(IsMultipleSelection);
        public const string IsRefreshAuto = nameof(IsRefreshAuto);
        public const string IsSearchEnabled = nameof(IsSearchEnabled);
        public const string IsShowListingLabel = nameof(IsShowListingLabel);
        public const string ListProperty = nameof(ListProperty);
        public const string ListingProperty = nameof(ListingProperty);
        public const string MessageEntry = nameof(MessageEntry);
        public const string MessageEntryError = nameof(MessageEntryError);
        public const string MessageErreur = nameof(MessageErreur);
        public const string MessageSaisie = nameof(MessageSaisie);
        public const string NbValues = nameof(NbValues);
        public const string PlaceHolder = nameof(PlaceHolder);
        public const string TitleMessageEntry = nameof(TitleMessageEntry);
        public const string TitreMessageErreur = nameof(TitreMessageErreur);
        public const string TitreMessageSaisie = nameof(TitreMessageSaisie);
        public const string Valeur = nameof(Valeur);
        public const string Values = nameof(Values);
        public const string Valeur1ParDefaut = nameof(Valeur1ParDefaut);
    }
}
