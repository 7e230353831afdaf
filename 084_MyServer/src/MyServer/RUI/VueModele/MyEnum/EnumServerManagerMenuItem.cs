using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;

namespace MyServer.RUI.VueModele.MyEnum
{
    // Se servir de l'enuméré pour représenter les différents menus principal
    public enum EnumServerManagerMenuItem
    {
        Supervision,
        Projets,
        Parametres,
        ServeursWeb,
        APropos,

        ServeurSecondaires,
        Journal,
    }
}
