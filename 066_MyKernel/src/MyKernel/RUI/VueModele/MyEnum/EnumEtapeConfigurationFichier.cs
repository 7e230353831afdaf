/*
 * Four values naming file-configuration steps: parameters, preview, data uncrossing and report
 * fields.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumEtapeConfigurationFichier
{
    ParametresFichier,
    ApercuFichier,
    DecroisementDonnees,
    ChampPourReport,
}
