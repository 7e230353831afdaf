/*
 * Four values naming server-addition steps: server, multi-account, login and authentication.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumEtapeAjoutServeur
{
    EtapeServeur,
    EtapeMultiCompte,
    EtapeLogin,
    EtapeAuthentification,
}
