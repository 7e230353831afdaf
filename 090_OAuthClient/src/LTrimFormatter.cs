/*
 * Implements LTRIM by checking for exactly one argument and handing it to a shared
 * TrimStartFormatter with an empty parameter array.
 */
using System;


using MelmeTro;

namespace OAuthClient {
	internal class LTrimFormatter : FunctionBase, MelmeTro.MIRORELFormatter {
		/// <summary>
		/// A single static instance serves every call and every LTrimFormatter.
		/// </summary>
		static TrimStartFormatter trimStartFormatter = new TrimStartFormatter();
		public string Info()
		{ return "<mirorel:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></mirorel:info>"; }
		public override string Evaluate(string[] args) {
			if (args.Length != 1) {
				throw SqlErrors.Y(StringUtil2.Iq(this), "You must set one parameter.");
			}
			return trimStartFormatter.Format(args[0], new string[0]);
		}
	}
}
