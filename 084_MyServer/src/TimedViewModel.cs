/*
 * Holds a message string together with the local time at which it was created, both fixed at
 * construction and read back through two internal getter methods.
 */
using MyIdentity.Server;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.RUI.Convertisseur;
using GalroVik.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyServer.Service.Classe;
using System;
using System.Linq.Expressions;
using System.Windows;
using MyIdentity.BI.MyEditeur.Attribut;
using MyServer.RPC.ServiceConsole;
using Microsoft.Win32;
using MyKernel.BI.Persistance.MyEnum;
using MyTranslation.FW;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyFile.Data.Helper;

internal sealed class TimedViewModel : VueModeleBase
{
    internal TimedViewModel(string message)
    {
        // DateTime.Now gives local time, so the stored timestamp follows the machine's time zone
        // and clock.
        this.dateCreation = System.DateTime.Now;
        this.message = message;
    }
    private readonly System.DateTime dateCreation;
    private readonly string message;
    internal System.DateTime GetDate() => this.dateCreation;
    internal string GetStringMessage() => this.message;
}
