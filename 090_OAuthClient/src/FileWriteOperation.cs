/*
 * Writes the data input to a file. After the path is resolved, mode and force are folded into an
 * open-mode string. The data is turned into bytes by BASE64, by HEX or by a named text encoding,
 * and the bytes are written through the stream returned by OpenWrite. The file path and a
 * timestamp are then set as outputs.
 */
using System;
using MelmeTro;

namespace OAuthClient
{
	internal class FileWriteOperation : MelmeTro.MIRORELOperation
	{
		public string Info()
		{
			return "<mirorel:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></mirorel:info>";
		}

		public void Exec(MelmeTro.MIRORELContext context)
		{
			MelmeTro.MIRORELFileService service = (MelmeTro.MIRORELFileService)context.GetService("file.service");
			string path;
			string fileName;
			string mode;
			bool truncate;
			bool force;
			string data;
			string encoding;
			string openMode;
			try
			{
				path = FileOpsHelper.ReadTextFile(context.MapPath(context.GetInput("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new MelmeTro.MIRORELException("file:write", FileOpsHelper.GetErrorMessage(ex));
			}
			try
			{
				fileName = service.GetFileName(path);
			}
			catch (System.IO.IOException ex)
			{
				throw new MelmeTro.MIRORELException("file:write", FileOpsHelper.GetErrorMessage(ex));
			}
			// Only the exact texts "truncate" and "append" have any effect; a missing or different
			// mode leaves truncate false and adds no "+".
			mode = context.GetInput("mode");
			if (mode == null)
			{
				mode = "";
			}
			truncate = false;
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}
			int append = mode.Equals("append") ? 1 : 0;
			force = MelmeTro.MIRORELUtils.GetAsBool(context.GetInput("force"));
			data = context.GetInput("data");
			encoding = (context.GetInput("encoding") ?? "UTF-8").ToUpper();
			// The open mode starts as "w", gains "+" for append and "f" for force, so append with
			// force gives "w+f".
			openMode = "w";
			if (append != 0)
			{
				openMode += "+";
			}
			if (force)
			{
				openMode += "f";
			}
			// The name check runs after the open mode is built but before any data is converted or
			// written.
			if (fileName == null || fileName.Equals("") || fileName.Equals("."))
			{
				FileOpsHelper.ThrowError("The file name specified \"" + fileName + "\" is not a valid file name.");
			}
			try
			{
				byte[] bytes;
				if (StringUtil2.ky(encoding, "BASE64"))
				{
					bytes = StringUtil2.EZ(data);
				}
				else if (StringUtil2.ky(encoding, "HEX"))
				{
					// A leading 0x or 0X makes StringHelper.S(data, 2), rather than the whole
					// text, the hex source.
					if (data.StartsWith("0x") || data.StartsWith("0X"))
					{
						bytes = StringUtil2.Ek(StringUtil2.uC(StringHelper.S(data, 2), "US-ASCII"));
					}
					else
					{
						bytes = StringUtil2.Ek(StringUtil2.uC(data, "US-ASCII"));
					}
				}
				else
				{
					// Encoding.GetEncoding throws ArgumentException for an unknown name, and this
					// try does not catch it because it handles only IOException.
					bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				}
				BinaryValue stream = (BinaryValue)service.OpenWrite(path, openMode, truncate);
				stream.nyO(bytes);
				stream.nyK();
			}
			catch (System.IO.IOException ex)
			{
				FileOpsHelper.ThrowFileError(ex, "Unable to write data to \"" + path + "\". Error: " + FileOpsHelper.GetErrorMessage(ex) + ".");
			}
			context.SetOutput("file", path);
			context.SetOutput("cdate", FileOpsHelper.GetTimestamp());
			context.PushItem("File write.", "File \"" + path + "\" was created on " + FileOpsHelper.GetTimestamp() + ".");
		}
	}
}
