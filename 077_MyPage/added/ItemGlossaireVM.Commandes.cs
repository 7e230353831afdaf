namespace MyPage.RUI.VueModele
{
    public sealed partial class ItemGlossaireVM
    {
        private void EditRennommer() => constructionDashboard.EditerItemGlossaire(this);

        private void OnSupprimer() => constructionDashboard.SupprimerConditionTuile(Tuile);
    }
}
