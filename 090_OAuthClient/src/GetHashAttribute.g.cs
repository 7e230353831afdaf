using System;
using System.Data;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace OAuthClient{
  internal class AlgorithmHashFormatter:NonNullFormatterBase, MelmeTro.MIRORELFormatter{ 
    public string Info() {
      return "<mirorel:info title='[rss:attr | algorithm([converttobase64])]' desc='Computes the hash of the attribute value.'><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><output desc='The base 64 encoded SHA1 hash.'/></mirorel:info>";
    }
  
    public override string Format(string value, string[] args) {
      return value;
    }
  
    public string HashText(string value, string[] args, string algorithm) {
      if(StringUtil2.Tk(algorithm)) {
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "An algorithm must be provided ");
      }
      HashAlgorithm hashAlgorithm;
      if(StringUtil2.kC("SHA-1",algorithm)) {
        hashAlgorithm=System.Security.Cryptography.SHA1.Create();
      }else if(StringUtil2.kC("MD5",algorithm)) {
        hashAlgorithm=System.Security.Cryptography.MD5.Create();
      }else if(StringUtil2.kC("SHA-256",algorithm)) {
        hashAlgorithm=System.Security.Cryptography.SHA256.Create();
      }else if(StringUtil2.kC("SHA-384",algorithm)) {
        hashAlgorithm=System.Security.Cryptography.SHA384.Create();
      }else if(StringUtil2.kC("SHA-512",algorithm)) {
        hashAlgorithm=System.Security.Cryptography.SHA512.Create();
      }else {
        throw new MelmeTro.MIRORELException(StringUtil2.Iq(this), "The algorithm [" + algorithm + "] is not supported.");
      }
      
      byte[] hash=hashAlgorithm.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value));
      if(args.Length != 0 && !StringUtil2.kd(args[0], true))
        return StringUtil2.ER(StringUtil2.uL(hash, true));
      
      return Convert.ToBase64String(hash);
    }
  }
}
