using System;
using System.Collections.Generic;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Factory;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Expression;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Moteur.Provider;

/// <summary> Comparateur des drives ( les pros en premier qui passent devant dans l'ordre alpha ).</summary>
internal sealed class DriveComparer : System.Collections.IComparer
{
    public DriveComparer()
    {
    }

    /// <summary>
    /// Pro drives sort first. Within the same category, names are compared ordinally ignoring case,
    /// for example "a" and "B" give a before B.
    /// </summary>
    public int Compare(object _drivePremierVM, object _driveSecondVM)
    {
        MyKernel.RUI.VueModele.NommableValeurVM<MyKernel.BI.BI.Classe.Drive> drivePremierVM = _drivePremierVM as MyKernel.RUI.VueModele.NommableValeurVM<MyKernel.BI.BI.Classe.Drive>;
        MyKernel.RUI.VueModele.NommableValeurVM<MyKernel.BI.BI.Classe.Drive> driveSecondVM = _driveSecondVM as MyKernel.RUI.VueModele.NommableValeurVM<MyKernel.BI.BI.Classe.Drive>;

        // Si l'un des deux est null, match null
        if (drivePremierVM == null || driveSecondVM == null)
        {
            // Anything that is not a drive view model compares as equal, so it keeps no defined
            // position.
            return 0;
        }

        // Si le premier n'est pas pro, il pèse plus lourd, il passe donc après le second
        if (!drivePremierVM.Valeur.IsDrivePro && driveSecondVM.Valeur.IsDrivePro)
        {
            return 1;
        }

        // Si le premier est pro mais pas le deuxième, il passera donc avant le second
        if (drivePremierVM.Valeur.IsDrivePro && !driveSecondVM.Valeur.IsDrivePro)
        {
            return -1;
        }

        // Les deux sont de même catégorie, on compare les noms
        return string.Compare(drivePremierVM.Nom, driveSecondVM.Nom, StringComparison.OrdinalIgnoreCase);
    }
}
