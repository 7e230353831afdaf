/*
 * Reads a whole file into the data output. The file input goes through MapPath and ReadTextFile to
 * give the path, and StringUtil2.S loads the bytes. The encoding input then selects a BASE64
 * branch, a HEX branch, or uy with the encoding name.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class FileReadOperation : MelmeTro.MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></mirorel:info>";
		}

		public void Exec(MelmeTro.MIRORELContext context)
		{
			MelmeTro.MIRORELFileService service = (MelmeTro.MIRORELFileService)context.GetService("file.service");
			string path;
			string fileName;
			try
			{
				path = FileOpsHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.MIRORELException("file:read", FileOpsHelper.GetErrorMessage(ex));
			}
			try
			{
				fileName = service.GetFileName(path);
				byte[] bytes = StringUtil2.S(context, path);
				// The encoding text is passed on as given; any name other than the two checked
				// below goes to uy unchanged.
				string encoding = StringUtil2.kq(context.GetInput("encoding"), "utf-8");
				string data;
				if (StringUtil2.ky(encoding, "BASE64"))
				{
					data = StringUtil2.EL(bytes);
				}
				else if (StringUtil2.ky(encoding, "HEX"))
				{
					data = StringUtil2.ER(StringUtil2.uL(bytes, true));
				}
				else
				{
					data = StringUtil2.uy(bytes, encoding);
				}
				context.SetOutput("data", data);
			}
			catch (System.IO.IOException ex)
			{
				throw new MelmeTro.MIRORELException("file:read", FileOpsHelper.GetErrorMessage(ex));
			}
			// The item is pushed only after the data output has been set, because an IOException
			// above ends the operation first.
			context.PushItem("File read.", "File data for " + fileName);
		}
	}
}
