using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Fails when a name starts or ends with a space (a condition's name, which the dashboard's formulas refer to).
    /// </summary>
    public sealed class RegleEspaceAvantApres : RegleBase
    {
        private readonly System.Func<string> _getNom;

        public RegleEspaceAvantApres(System.Func<string> getNom)
        {
            _getNom = getNom;
        }

        protected override void InternalVerifier()
        {
            string nom = _getNom() ?? string.Empty;
            IsRespected = nom == nom.Trim();
            Description = IsRespected ? string.Empty : Traduction.rs_EspaceNom;
        }
    }
}
