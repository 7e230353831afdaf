/*
 * Writes error text sent by a client interface to the server journal at error level, with a fixed
 * header line, and then answers OK.
 */
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using ServerCenter.Models;
using System.Text;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

namespace ServerCenter.Controllers;

#region Class

[ApiController]
public sealed class JournalController : ControllerBase {
	#region public methods

	/// <summary>
	/// Transmission d'une erreur survenue sur l'interface
	/// </summary>
	/// <param name="erreur">Message d'erreur</param>
	/// <returns>OK</returns>
	[HttpPost("/api/v1/errorLog")]
	[EnableCors]
	public ActionResult GetErreur([FromBody] Error erreur) {
		var message = new StringBuilder();
		message.Append("InterfaceErreur : ");
		message.Append(Environment.NewLine);
		// Both verbatim patterns are the two-character escape text, not real control characters,
		// so a literal "\t" becomes a line break just as "\n" does.
		message.Append(erreur.Erreur.Remplacer(@"\t", Environment.NewLine).Remplacer(@"\n", Environment.NewLine));
		message.Append(Environment.NewLine);
		Journal.EcrireJournal(message.ToString(), EnumLog.Erreur);
		return this.Ok();
	}

	#endregion
}

#endregion
