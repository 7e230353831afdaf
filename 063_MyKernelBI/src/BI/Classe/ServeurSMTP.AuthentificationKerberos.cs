/*
 * Gives ServeurSMTP, a class persisted under the key "SMTPServer" with post-load and post-save
 * hooks, the list of authentication types an SMTP server can be set to use.
 */
using System.Collections.Generic;
using System.Net.Mail;
using KellermanSoftware.CompareNetObjects;
using MyException.FW.Attribut;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Authentification;
using GalroVik.FW.Constante;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyPersistance.FW.Persistance.Attribut;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Enumeration;
using MyPersistance.FW.Persistance.Exception;
using MyPersistance.FW.Persistance.Interface;
using MyPersistance.FW.Service;
using MyTranslation.FW;
using MyTranslation.FW.Extension;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Extension;

namespace MyKernel.BI.BI.Classe
{
	[ClasseAutomatized(Cle = "SMTPServer", HasPostCharger = true, HasPostEnregistrer = true)]
	public sealed class ServeurSMTP : IServeurSMTP, IEnregistrable, ICopyable
	{
		#region Methodes Fonctions

		/// <summary>
		/// Each enumeration yields the same three values in this fixed order: clear text, Kerberos,
		/// then anonymous; only these three are offered.
		/// </summary>
		public IEnumerable<EnumTypeAuthentification> GetListeTypeAuthentificationSMTP()
		{
			yield return EnumTypeAuthentification.ClairText;
			yield return EnumTypeAuthentification.Kerberos;
			yield return EnumTypeAuthentification.Anonyme;
		}

		#endregion
	}
}
