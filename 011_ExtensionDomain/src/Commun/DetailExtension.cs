/*
 * Mutable pair of an extension type and its init value; the factory matches Type against each
 * service's extension type.
 */
using System;

namespace Extension.Domain.Commun;

public class DetailExtension
{
	public string Type { get; set; }

	public string InitProgrammation { get; set; }

	public DetailExtension(string type, string initProgrammation)
	{
		Type = type;
		InitProgrammation = initProgrammation;
	}
}
