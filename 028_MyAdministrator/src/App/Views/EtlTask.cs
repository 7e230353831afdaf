internal sealed partial class EtlTask : MyAdministrator.RUI.VueModele.TacheEnCoursGroupeBaseVM {
    private readonly string m_TypeTache;
    private int m_IdEtape;

    internal EtlTask(
        MyKernel.BI.Classe.Jeton _jeton,
        System.DateTime _dateHeureDebut,
        string _nom,
        int _idTacheProgrammation,
        string _typeTache,
        ProgrammationTask _tacheParente,
        MyKernel.BI.Moteur.MyEnum.EnumEtatProgression _etatProgression,
        MyAdministrator.RUI.VueModele.ServiceEcouteurProgrammationClient _serviceProgrammation
    ) : base(_jeton, _dateHeureDebut, _nom, _tacheParente, _etatProgression, _serviceProgrammation) {
        this.IdEtape = _idTacheProgrammation;
        this.m_TypeTache = _typeTache;
    }

    /// <summary>The running task's id, which stopping sends.</summary>
    internal int IdEtape { get => m_IdEtape; private set => m_IdEtape = value; }

    internal int IdTache => IdEtape;

    internal void SetIdTache(int idTache) => IdEtape = idTache;

    internal string IdProgrammation => (Parent as ProgrammationTask)?.IdProgrammation;

    /// <summary>The program's id, which the running-jobs list hands in as the task type.</summary>
    internal string GetIdProjet() => m_TypeTache;

    public override string TypeTache => MyTranslation.FW.Traduction.rs_ETL;

    public override bool CanArreter => base.Parent == null;

    protected override async void ArreterExecute() {
        if (GalroVik.FW.Classe.Prompt.ShowQuestion(string.Format(MyTranslation.FW.Traduction.rs_VVArreterETLX, this.NomTache), null) != GalroVik.FW.MyEnum.EnumDialogResult.Yes)
            return;

        var retour = await this._ServiceProgrammation.AnnulerETL(this.IdEtape, new MyKernel.BI.Classe.Jeton(this._Jeton.NomProjet, MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MyETLService, false, MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.ServeurProjet), MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.MyETLService));

        if (!retour.IsOperationReussie)
            GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
    }
}
