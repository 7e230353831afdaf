/*
 * Provides the SSH algorithm names (key exchange, cipher, MAC, host key, signature and
 * compression), preference arrays and key-size rules, and narrows a caller's requested list to the
 * names currently supported. Each Get* method builds a new supported list on each call. Most of
 * them ask the CryptoProvider returned by CryptoProvider.i() about each algorithm family. Key
 * exchange and the two size normalizers branch on EmptyBytes.hmp instead. Every Filter* method
 * hands its request and one of those lists to FilterAlgorithms, which keeps the request's order
 * and throws EdiException 1005 when nothing matches.
 */
namespace DataAccess
{
    /// <summary>
    /// All members are static, and the public fields are mutable rather than readonly, so
    /// reassigning any name or array here changes what every later caller sees.
    /// </summary>
    internal sealed class AlgorithmNames
    {
        /// <summary>
        /// BuildDiffieHellmanName yields "diffie-hellman-" + group + "-" + hash, e.g.
        /// "diffie-hellman-group14-sha256" or "diffie-hellman-group-exchange-sha1". These fields
        /// must stay above the arrays that read them: static initializers run in text order, and an
        /// array initialized first would capture null entries.
        /// </summary>
        public static string KexDhGroup1Sha1 = AlgorithmNames.BuildDiffieHellmanName("group1", "sha1");
        public static string KexDhGroup14Sha1 = AlgorithmNames.BuildDiffieHellmanName("group14", "sha1");
        public static string KexDhGroup14Sha256 = AlgorithmNames.BuildDiffieHellmanName("group14", "sha256");
        public static string KexDhGroup16Sha512 = AlgorithmNames.BuildDiffieHellmanName("group16", "sha512");
        public static string KexDhGroup18Sha512 = AlgorithmNames.BuildDiffieHellmanName("group18", "sha512");
        public static string KexDhGexSha1 = AlgorithmNames.BuildDiffieHellmanName("group-exchange", "sha1");
        public static string KexDhGexSha256 = AlgorithmNames.BuildDiffieHellmanName("group-exchange", "sha256");
        /// <summary>
        /// All six GSS names share one fixed suffix from BuildGssName, so they differ only by their
        /// group and hash parts.
        /// </summary>
        public static string KexGssGroup14Sha256 = AlgorithmNames.BuildGssName("group14", "sha256", "1.2.840.113554.1.2.2");
        public static string KexGssGroup16Sha512 = AlgorithmNames.BuildGssName("group16", "sha512", "1.2.840.113554.1.2.2");
        public static string KexGssNistp256Sha256 = AlgorithmNames.BuildGssName("nistp256", "sha256", "1.2.840.113554.1.2.2");
        public static string KexGssCurve25519Sha256 = AlgorithmNames.BuildGssName("curve25519", "sha256", "1.2.840.113554.1.2.2");
        public static string KexGssGroup14Sha1 = AlgorithmNames.BuildGssName("group14", "sha1", "1.2.840.113554.1.2.2");
        public static string KexGssGexSha1 = AlgorithmNames.BuildGssName("gex", "sha1", "1.2.840.113554.1.2.2");
        /// <summary>
        /// Eighteen names: the twelve of NonGssKeyExchangeAlgorithms in the same order, then the
        /// six GSS names. FilterKeyExchangeAlgorithms checks requests against
        /// GetKeyExchangeAlgorithms rather than this array, and that list's order differs from this
        /// one.
        /// </summary>
        public static string[] AllKeyExchangeAlgorithms = new string[]
		{
			"curve25519-sha256",
			"curve25519-sha256@libssh.org",
			AlgorithmNames.KexDhGexSha256,
			AlgorithmNames.KexDhGroup14Sha256,
			AlgorithmNames.KexDhGroup16Sha512,
			AlgorithmNames.KexDhGroup18Sha512,
			"ecdh-sha2-nistp256",
			"ecdh-sha2-nistp384",
			"ecdh-sha2-nistp521",
			AlgorithmNames.KexDhGexSha1,
			AlgorithmNames.KexDhGroup14Sha1,
			AlgorithmNames.KexDhGroup1Sha1,
			AlgorithmNames.KexGssGroup14Sha256,
			AlgorithmNames.KexGssGroup16Sha512,
			AlgorithmNames.KexGssNistp256Sha256,
			AlgorithmNames.KexGssCurve25519Sha256,
			AlgorithmNames.KexGssGroup14Sha1,
			AlgorithmNames.KexGssGexSha1
		};
        /// <summary>
        /// The two arrays are separate literals, so editing one does not update the other.
        /// </summary>
        public static string[] NonGssKeyExchangeAlgorithms = new string[]
		{
			"curve25519-sha256",
			"curve25519-sha256@libssh.org",
			AlgorithmNames.KexDhGexSha256,
			AlgorithmNames.KexDhGroup14Sha256,
			AlgorithmNames.KexDhGroup16Sha512,
			AlgorithmNames.KexDhGroup18Sha512,
			"ecdh-sha2-nistp256",
			"ecdh-sha2-nistp384",
			"ecdh-sha2-nistp521",
			AlgorithmNames.KexDhGexSha1,
			AlgorithmNames.KexDhGroup14Sha1,
			AlgorithmNames.KexDhGroup1Sha1
		};
        /// <summary>
        /// Used as the request when FilterCipherAlgorithms gets null or an empty array. Because
        /// output follows request order, this order becomes the preference order. It has no "none"
        /// entry, so the default request never asks for "none".
        /// </summary>
        public static string[] CipherAlgorithmOrder = new string[]
		{
			"aes256-ctr",
			"aes192-ctr",
			"aes128-ctr",
			"aes256-cbc",
			"aes192-cbc",
			"aes128-cbc",
			"3des-ctr",
			"3des-cbc",
			"blowfish-cbc",
			"arcfour256",
			"arcfour128",
			"arcfour",
			"cast128-cbc",
			"aes256-gcm@openssh.com",
			"aes128-gcm@openssh.com",
			"chacha20-poly1305@openssh.com"
		};
        /// <summary>
        /// Two names, while GetCompressionAlgorithms supports three. FilterCompressionAlgorithms
        /// does not fall back to this array.
        /// </summary>
        public static string[] CompressionAlgorithmOrder = new string[] { "none", "zlib" };
        /// <summary>
        /// Used as the request when FilterMacAlgorithms gets null or an empty array, so it sets the
        /// result order. Like the cipher order, it has no "none" entry.
        /// </summary>
        public static string[] MacAlgorithmOrder = new string[]
		{
			"hmac-sha2-256",
			"hmac-sha2-512",
			"hmac-sha1",
			"hmac-md5",
			"hmac-ripemd160",
			"hmac-sha1-96",
			"hmac-md5-96",
			"hmac-sha2-256-96",
			"hmac-sha2-512-96",
			"hmac-ripemd160-96",
			"hmac-sha2-256-etm@openssh.com",
			"hmac-sha2-512-etm@openssh.com",
			"umac-64@openssh.com",
			"umac-64-etm@openssh.com",
			"umac-128@openssh.com",
			"umac-128-etm@openssh.com"
		};
        public static string[] HostKeyAlgorithmOrder = new string[]
		{
			"ssh-ed25519",
			"ecdsa-sha2-nistp256",
			"ecdsa-sha2-nistp384",
			"ecdsa-sha2-nistp521",
			"rsa-sha2-256",
			"rsa-sha2-512",
			"ssh-rsa",
			"ssh-ed448",
			"ssh-dss",
			"x509v3-sign-rsa",
			"x509v3-sign-dss"
		};
        /// <summary>
        /// FilterSignatureAlgorithms does not substitute this array for an empty request either.
        /// Unlike HostKeyAlgorithmOrder, it has no "ssh-ed448" or x509v3 entries.
        /// </summary>
        public static string[] SignatureAlgorithmOrder = new string[]
		{
			"ssh-rsa",
			"rsa-sha2-256",
			"rsa-sha2-512",
			"ssh-dss",
			"ecdsa-sha2-nistp256",
			"ecdsa-sha2-nistp384",
			"ecdsa-sha2-nistp521",
			"ssh-ed25519"
		};
        /// <summary>
        /// Seven ascending sizes from 1024 to 8192. NormalizeDhKeySize checks only the outer
        /// bounds, not membership here, so a size such as 2000 passes through unchanged.
        /// </summary>
        public static int[] DhKeySizes = new int[]
		{
			1024,
			1536,
			2048,
			3072,
			4096,
			6144,
			8192
		};
        /// <summary>
        /// Seven entries, the same count as DhKeySizes, stored as uppercase hex text with no prefix
        /// or separators.
        /// </summary>
        public static string[] DhGroupPrimes = new string[]
		{
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE65381FFFFFFFFFFFFFFFF",
			"DF09936D6567325CD4EDE975CB3B9BFFB26C5EC31A71ABA0931BE89AEEB81A531708540B7EA03875E5DF4935ED021F3955D5C941BB682DBDA5425F4EF84DD1F42C6DCC5E313D64DE5B658682A51785102358771DDB6C2B86079C3D0A4EB0DA149E7B2CAC0AC254FFBCD82DF11D74A4E0BBE3FA0AD0675B8A3C6E794E943B7F3799BA8C0F80D602F85D3032D206A96EB16DAFD2C036F8D4F3DA1CCDB2178F08BD851D7BB1C2E964F48F91B2546916E76A80D8E16F700E1FC194308DD6AF5B1533",
			"FFFFFFFFFFFFFFFFC90FDAA22168C234C4C6628B80DC1CD129024E088A67CC74020BBEA63B139B22514A08798E3404DDEF9519B3CD3A431B302B0A6DF25F14374FE1356D6D51C245E485B576625E7EC6F44C42E9A637ED6B0BFF5CB6F406B7EDEE386BFB5A899FA5AE9F24117C4B1FE649286651ECE45B3DC2007CB8A163BF0598DA48361C55D39A69163FA8FD24CF5F83655D23DCA3AD961C62F356208552BB9ED529077096966D670C354E4ABC9804F1746C08CA18217C32905E462E36CE3BE39E772C180E86039B2783A2EC07A28FB5C55DF06F4C52C9DE2BCBF6955817183995497CEA956AE515D2261898FA051015728E5A8AACAA68FFFFFFFFFFFFFFFF",
			"D3230D237572ECE9F92358715EBAC3A4D89F2D6B4DC39F056450263BEF1665FBD7B93916ABC867B7064802159D273C7EB01C5F9281A3D6DCCB7CF997D385998EC0E1FA3319AFE771A90ADBACEB414A020630D7C7F161FAFEC6C9FC06D3205C712AAE8848A1B2C21DFF301C7FFC0B75D13F060A313C32AFEEAF1493F641760EBEF38829B3371699D2A3264D0ECEB4E5C19581ED8C57699F559B9828BBFE147952E289F0E171C9C60335DD2F492CB409A4DB97BDF86E2DBA605064DB040A3DF5678E24F66718CA115C95C892FF7AEDFAABC2E6414716298CEC1A604270FEADF191B7C8A59C238C395A65442C0B963BF83025BED3951A271B7440EC7687C31DE63355DA7FEAC15DC962C7BF7614EB59B077B9889AD8703DFE98AC99615B722A0ABE89956D1058E025C7733420CB51D7E1608EFF2C0A30C9A5EB77CCA02C6B00CE781B172001C6C458630890062E27CE307D513A7686A69D1D548DE8334B13136D9E842A5E17FD67522C93823E03F08AEE8024AF5D88B2EE01D4D9980084F01CBFBB",
			"DA110847314B537539F2A20681212A0B2ED264BF1F2595B817CC516D5AA4211585948B248F77277B11AB206738C71B5FB2FCC4041927B40B985282795A89EF66BDB111E1D07D790AC487DA5841B66FC407ED5DD8612703136422C442139C12040CE776FEB6C8B59B95408F31FB50073AD54B03F97113E61BE577E76D13AA971BA82CEE621C31C4770A7E076245A16689A9FE3E9190FB617FB330AA70AAC623B447D1858C24993D486C2B9A3C63FFCB3F230E7185F163C1EED434C24EE11EAC5B2369FEAF790523BD8BF7E8F9C87467ED6C89E5596974DCA6960E537259EA3AA587BF5198B26CE37638BC57012851903BB4CC0E2A28EC741EECB6220556EC5C118AE0142E5374AE2A3D1CEF165C09C0988A37877BCA6BBCAE28D52DA6701BF077307195C3618D4CAC58DDF64B6A8C2BF8E2FDCC0840973A8ED1F8413689BE05EA54AB6CD30464F94DD926D8CEC6B56704F534C6D8329A27ECAD9836721BC0C283E63CDA54FCEA851C0203E747BB02B75C92036928EFC201FFCBB747A2E093CCED157C3C3F74258D5607B6B8AA330DECCF42A73A6F81D300BAFCA921BAFF635DFC90824938F7454B258C1967FF90C1D828E028F9FA86AA7B287A87EC750EDCECEEEC223EAEA78511CB3C0130043950478737FDF6D56EA2B705D5E4C57701E955A9C862DBCAF36D0624D2F2C20616AA3E0478A4A722BBA577BC02578EE58DD7278B",
			"E95A4131F86234D27EE1E51791599559EEDB618912E4FE36B81B80CDA4D497959DBFAEE929317A66BE64A328BAB6183EA5A5CBB3581490B4B613B225ADD00EFD38540356E0F4716229CDDB260283AF044FDAF1EF9248BB0CE9031C117CF15D3259B3E7B0301CA1AAC91AFA7A57CCDEED2DA4EFC2DBC7A9FC53BB4D3CB2D57D209D5DDEF25DE14F8226404296BD504EC14F6340F0AA2A1A943B9552C4B91D3EB48C08A13671C36EE5042857625DD2CB58965C0975EB775057FF82BC2B8B69D0BF26E2F80115B3E1A984D1D73D9D02AD69C3A1AF90EC915DE6FC9F574BD755B2EF6BBE62F3717E128DC797A06FE35C1C28CED57A0F64F61A4439ACFE7A7B95A1A948417A5B8B69916A32989B00E2C3FB7C74139A4DA9E533C439E59FC7C4F90780D2BBCDF012C499C15A1E0B5C318F84FB17DF97AB3EC356FD0072CFA3884EFBED319009DE6DBF2A5C7C87A93DEB04CCD9147EF8C9BEC2FD713793E4F0BF8C4EFCEBFBF95D555E523AB5D742808C4E425979A1C216C8CB2B42C7715B8CA5907E84E6FBC35DA7BFBFC892870B659C882C6E3697E0DCC6C24771F26D51A890786DA516DBC2D161680B134F1715B32F734E667650398EC2241AF78877BB3D61D83D0158DDE894862EE6E1BEE278724EA7B34C74F0A5D6B7F79F1322E20AD5757E11D9AC31BFE27C56ABB23A275130533433DC41DDBA1081E3A018E0D0B55DF33ECAE104909DC74F1CA2256CFD423A859B0AC2112A0AE684396C0029AD07D0D30AC84FFD2C2E80B74DE29310FCAFE7D0CB8864729B6FD1F86052D7DD9A9CB085A186259A67C175B3F81C5DA19AFED1BF9C5C07F40A29ED47ED4F1C7DE878B8411E3239ED15AC0E4CCC1D7F8842E9FD9C989F301E2689F800C3D14A38810906A36EEA34207014E99C843C599D56FCFBC14278A2A009C13B6E4AC7460B54D2C7EF38D72AC450540097D2AF609D3FFF874D14582FA8FF21027DEC92844BD22A9A7EC14C66BCC8DB1E058B95AF87ACB60A5725767A76C9185744E483BCCD9278ED9FF15A04061D0F6E32D98B6853A39AA498673C7DD012982B1913B3C3CE2C7080E809C413",
			"D2D64D8CC6FDFA9897C8AE805EA7CB972D7A10F5A268EB5B33B0CCE2C75E480365A49070185D8B316872BAF0F3AAF94498A8E0007A13D574C905441F19D4B0D55A83E2A70C09F7B3E353DEA76F5FEB4191E31F4A52D0BC643B9FD1959BDF8B99C13F245B5D9E8589D6C18A844814486F25A8E189B964A9E72675DDE4D759C901C09F7C24CB3E939B54D2009AE9331446C1EDE5FA9D0A33B36F6A6C9B55E956A94169FBE9C1A24EC9A3E497371F4131F2B1E4FB25A1BB27B23A6661155F37C6EC913E5CB207AD894C2319852C556CA040C6B72DE6E913BCF419E5914507119F771206FAB25B1D6BAD57AFEAF74D807CC576549CD979B0AAC13F5D2B637CCF4A54D2D903A4B29C16B9E8BEE8AD6200D24E4E3E97EB25B2DD13C31AE2A4F27D6EFBFA113F9334F92204FCFFCAA5EBDCCBA986C5B6E665FE71D6654ACA3C8051424133597FD65A18BB2AA24FFDD8B09A8758D984E09BE1F55B16A37B36B058295B1E9942A89D386D4B4DB58C516429248052D97DE42BFC32AB14F13D7F963E86867B8B7245062061C9F315EA94C38FCC0E118373BEFC41D1004CF0FA6D951E20BAC5D2C15F5796163469B88A75FE5F5D2C69C949DA47DAC75D22869F37FAB2490791FA5A5854360EAA13701CEE40EC371797272A12746ABA9CB303224B82F8CCE3F62C0D3EA0D62BF3B2C387E015B1A96A4C4A2A73ADA521B0536B81A536A5119EC559D524BA7F2B25A094A164A4EEBB8ADA886DCBA9647FC4D2D4A91BA0DB32805EDA75B61E09F44BC49862D70B8F28C8E630CD6F0DF245535D79DCD75ECBDE51B29AA6DD3F59736E5028E3AB1E75CFCDA1FF9E6F8D52027A4BC218FC9A9E660BF7EB14D300F4199C04B24725405AFA6535DF0837FEF33C0F8B57B9BDFFB1D956E7B40E822FF40603FB5417523B115FE5864094001CEF2526395C19532F153C4630B95E9835FAC985E1C9DF62188DBA12D5B8BEEB414FFD90AFEDF8F986DF33EF5BC7F7C16ACDC4D40A00822CE17A9724066EED89127195BB9D037CB7FB74AA7178A1A4CBECC5D9F67747AA74156C70E54BABA8641A55B93637385A0D1D56E5220867B5A11ED44CFC405AC238DC39690A966A2DE238FFA1E3B3C859D988DE14916C32AB2A2CB35C57F3609C34F1E8E4B5FAC2F446E0EB78CFD64DD7A3570677D373E8FEC6FF47D5471577D92F22B115D03F302C8CD1A43FCDCEBBA823EE942D7733FF7F78672BEAACCEA279744CC14D60E3912E81A14421989CF5B2C10FD1CDB6CA95E2CA8C574AA6C4F3856602A0D32A9978697752878C0DCB50EF5463EE61C83F776AB9D8098755AF00D2972D3E5E502C39A9CE52C8588472C1D3242CA658290F472D48CB0876752643C2F63CFEB66DF6E93C8BE2404DFA10AB3D8EEF214C371DC0EC29755C086574B1AA92A892B517F6E01056DD5EFEB2437E23100E4A4C3B0B"
		};
        public static char SeparatorChar = '/';

        /// <summary>
        /// Computed once when the type initializes, so reassigning the public SeparatorChar later
        /// leaves Separator at "/".
        /// </summary>
        public static string Separator = AlgorithmNames.SeparatorChar.ToString() ?? "";

        /// <summary>
        /// Returns a new array on each call. Result entries elsewhere are taken from this list, so
        /// a name missing from it can never appear in FilterKeyExchangeAlgorithms' output.
        /// </summary>
        public static string[] GetKeyExchangeAlgorithms()
		{
			ObjectList3 list = new ObjectList3();
			// When this flag is true, only seven names are offered: group14-sha1, group1-sha1,
			// both group-exchange names and the three ECDH names. It has no curve25519,
			// group14-sha256, group16, group18 or GSS entries. Otherwise all eighteen are offered.
			// The flag is read on each call, so the list follows its current value.
			if (EmptyBytes.hmp)
			{
				list.Add(AlgorithmNames.KexDhGroup14Sha1);
				list.Add(AlgorithmNames.KexDhGroup1Sha1);
				list.Add(AlgorithmNames.KexDhGexSha1);
				list.Add(AlgorithmNames.KexDhGexSha256);
				list.Add("ecdh-sha2-nistp256");
				list.Add("ecdh-sha2-nistp384");
				list.Add("ecdh-sha2-nistp521");
			}
			else
			{
				list.Add("curve25519-sha256");
				list.Add("curve25519-sha256@libssh.org");
				list.Add(AlgorithmNames.KexDhGroup14Sha1);
				list.Add(AlgorithmNames.KexDhGroup14Sha256);
				list.Add(AlgorithmNames.KexDhGroup1Sha1);
				list.Add(AlgorithmNames.KexDhGexSha1);
				list.Add(AlgorithmNames.KexDhGexSha256);
				list.Add(AlgorithmNames.KexDhGroup16Sha512);
				list.Add(AlgorithmNames.KexDhGroup18Sha512);
				list.Add("ecdh-sha2-nistp256");
				list.Add("ecdh-sha2-nistp384");
				list.Add("ecdh-sha2-nistp521");
				list.Add(AlgorithmNames.KexGssGroup14Sha256);
				list.Add(AlgorithmNames.KexGssGroup16Sha512);
				list.Add(AlgorithmNames.KexGssNistp256Sha256);
				list.Add(AlgorithmNames.KexGssCurve25519Sha256);
				list.Add(AlgorithmNames.KexGssGroup14Sha1);
				list.Add(AlgorithmNames.KexGssGexSha1);
			}
			return (string[])list.ToArray(typeof(string));
		}
        /// <summary>
        /// True when StringUtil2.Gd holds between name and either the SHA-1 or the SHA-256
        /// group-exchange name. The GSS "gex" name is not among those checked.
        /// </summary>
        public static bool IsGroupExchange(string name)
		{
			return StringUtil2.Gd(name, AlgorithmNames.KexDhGexSha1) || StringUtil2.Gd(name, AlgorithmNames.KexDhGexSha256);
		}
        /// <summary>
        /// Checks the three ECDH names and both curve25519 spellings. The GSS curve names are
        /// covered by IsGssCurveExchange instead.
        /// </summary>
        public static bool IsEcdhOrCurve25519(string name)
		{
			return StringUtil2.Gd(name, "ecdh-sha2-nistp256") || StringUtil2.Gd(name, "ecdh-sha2-nistp384") || StringUtil2.Gd(name, "ecdh-sha2-nistp521") || StringUtil2.Gd(name, "curve25519-sha256") || StringUtil2.Gd(name, "curve25519-sha256@libssh.org");
		}
        /// <summary>
        /// Covers the two GSS names whose group part is a curve (nistp256, curve25519).
        /// IsGssKeyExchange covers all six GSS names.
        /// </summary>
        public static bool IsGssCurveExchange(string name)
		{
			return StringUtil2.Gd(name, AlgorithmNames.KexGssNistp256Sha256) || StringUtil2.Gd(name, AlgorithmNames.KexGssCurve25519Sha256);
		}
        public static bool IsGssKeyExchange(string name)
		{
			return StringUtil2.Gd(name, AlgorithmNames.KexGssGroup14Sha256) || StringUtil2.Gd(name, AlgorithmNames.KexGssGroup16Sha512) || StringUtil2.Gd(name, AlgorithmNames.KexGssNistp256Sha256) || StringUtil2.Gd(name, AlgorithmNames.KexGssCurve25519Sha256) || StringUtil2.Gd(name, AlgorithmNames.KexGssGroup14Sha1) || StringUtil2.Gd(name, AlgorithmNames.KexGssGexSha1);
		}
        /// <summary>
        /// Returns only the cipher names the backend reports as available. "none" is always first;
        /// FilterCipherAlgorithms uses CipherAlgorithmOrder when no list is requested.
        /// </summary>
        public static string[] GetCipherAlgorithms()
		{
			// Each family is added only when provider.x returns true for its label. CAST is added
			// once if either the "CAST5" or the "CAST128" label passes. Names are grouped by
			// family rather than by preference; the final order comes from the request in
			// FilterAlgorithms.
			CryptoProvider provider = CryptoProvider.i();
			ObjectList3 list = new ObjectList3();
			list.Add("none");
			if (provider.x("AES"))
			{
				list.Add("aes256-ctr");
				list.Add("aes256-cbc");
				list.Add("aes192-ctr");
				list.Add("aes192-cbc");
				list.Add("aes128-ctr");
				list.Add("aes128-cbc");
				list.Add("aes128-gcm@openssh.com");
				list.Add("aes256-gcm@openssh.com");
			}
			if (provider.x("3DES"))
			{
				list.Add("3des-ctr");
				list.Add("3des-cbc");
			}
			if (provider.x("CAST5") || provider.x("CAST128"))
			{
				list.Add("cast128-cbc");
			}
			if (provider.x("BLOWFISH"))
			{
				list.Add("blowfish-cbc");
			}
			if (provider.x("ARCFOUR"))
			{
				list.Add("arcfour");
				list.Add("arcfour128");
				list.Add("arcfour256");
			}
			if (provider.x("CHACHA20-POLY1305"))
			{
				list.Add("chacha20-poly1305@openssh.com");
			}
			return (string[])list.ToArray(typeof(string));
		}
        public static string[] GetHostKeyAlgorithms()
		{
			CryptoProvider provider = CryptoProvider.i();
			ObjectList3 list = new ObjectList3();
			if (provider.V("RSA"))
			{
				list.Add("rsa-sha2-256");
				list.Add("rsa-sha2-512");
				list.Add("ssh-rsa");
				list.Add("ssh-rsa-cert-v01@openssh.com");
				list.Add("x509v3-sign-rsa");
			}
			if (provider.V("DSA"))
			{
				list.Add("ssh-dss");
				list.Add("x509v3-sign-dss");
			}
			if (provider.V("ECDSA"))
			{
				list.Add("ecdsa-sha2-nistp256");
				list.Add("ecdsa-sha2-nistp384");
				list.Add("ecdsa-sha2-nistp521");
			}
			if (provider.V("EdDSA"))
			{
				list.Add("ssh-ed25519");
				list.Add("ssh-ed448");
			}
			return (string[])list.ToArray(typeof(string));
		}
        public static string[] GetCompressionAlgorithms()
		{
			// A fixed three-name list that does not consult the provider, so its first entry is
			// always "none".
			return (string[])new ObjectList3 { "none", "zlib", "zlib@openssh.com" }.ToArray(typeof(string));
		}
        /// <summary>
        /// "none" is first here too; FilterMacAlgorithms uses MacAlgorithmOrder when no list is
        /// requested. Each MAC family, including its -96 and
        /// etm variants, depends on one backend check.
        /// </summary>
        public static string[] GetMacAlgorithms()
		{
			// One provider.E check per MAC family. The HMACSHA1 family adds its -96 variant before
			// the full name, while the other families add the full name first. If no check passes,
			// the result is just "none".
			CryptoProvider provider = CryptoProvider.i();
			ObjectList3 list = new ObjectList3();
			list.Add("none");
			if (provider.E("HMACSHA1"))
			{
				list.Add("hmac-sha1-96");
				list.Add("hmac-sha1");
			}
			if (provider.E("HMACMD5"))
			{
				list.Add("hmac-md5");
				list.Add("hmac-md5-96");
			}
			if (provider.E("HMACSHA256"))
			{
				list.Add("hmac-sha2-256");
				list.Add("hmac-sha2-256-96");
				list.Add("hmac-sha2-256-etm@openssh.com");
			}
			if (provider.E("HMACSHA512"))
			{
				list.Add("hmac-sha2-512");
				list.Add("hmac-sha2-512-96");
				list.Add("hmac-sha2-512-etm@openssh.com");
			}
			if (provider.E("HMACRIPEMD160"))
			{
				list.Add("hmac-ripemd160");
				list.Add("hmac-ripemd160-96");
			}
			if (provider.E("UMAC"))
			{
				list.Add("umac-64@openssh.com");
				list.Add("umac-64-etm@openssh.com");
				list.Add("umac-128@openssh.com");
				list.Add("umac-128-etm@openssh.com");
			}
			return (string[])list.ToArray(typeof(string));
		}
        /// <summary>
        /// Plain concatenation with no validation, so an empty group gives "diffie-hellman--"
        /// followed by the hash.
        /// </summary>
        private static string BuildDiffieHellmanName(string group, string hash)
		{
			return "diffie-hellman-" + group + "-" + hash;
		}
        /// <summary>
        /// Joins "gss-", group, hash and a fixed suffix with hyphens, e.g. "gex" and "sha1" give
        /// "gss-gex-sha1-" followed by that suffix.
        /// </summary>
        private static string BuildGssName(string group, string hash, string oid)
		{
			string text = "toWM5Slw5Ew8Mqkay+al2g==";
			return "gss-" + group + "-" + hash + "-" + text;
		}
        public static string[] FilterCompressionAlgorithms(string[] algorithms)
		{
			return AlgorithmNames.FilterAlgorithms(algorithms, "compression", AlgorithmNames.GetCompressionAlgorithms());
		}
        /// <summary>
        /// The substitution only rebinds the local parameter, so the caller's array is left
        /// unchanged. "cipher" is used only in the error message.
        /// </summary>
        public static string[] FilterCipherAlgorithms(string[] algorithms)
		{
			if (algorithms == null || algorithms.Length == 0)
			{
				algorithms = AlgorithmNames.CipherAlgorithmOrder;
			}
			return AlgorithmNames.FilterAlgorithms(algorithms, "cipher", AlgorithmNames.GetCipherAlgorithms());
		}
        /// <summary>
        /// The supported side depends on EmptyBytes.hmp through GetKeyExchangeAlgorithms, so the
        /// same request can succeed or throw depending on that flag.
        /// </summary>
        public static string[] FilterKeyExchangeAlgorithms(string[] algorithms)
		{
			return AlgorithmNames.FilterAlgorithms(algorithms, "key exchange", AlgorithmNames.GetKeyExchangeAlgorithms());
		}
        /// <summary>
        /// Follows the same pattern as FilterCipherAlgorithms, using MacAlgorithmOrder as the
        /// default request.
        /// </summary>
        public static string[] FilterMacAlgorithms(string[] algorithms)
		{
			if (algorithms == null || algorithms.Length == 0)
			{
				algorithms = AlgorithmNames.MacAlgorithmOrder;
			}
			return AlgorithmNames.FilterAlgorithms(algorithms, "message authentication code", AlgorithmNames.GetMacAlgorithms());
		}
        /// <summary>
        /// Supported names come from GetHostKeyAlgorithms, so the certificate and "ssh-ed448" names
        /// can appear in this result but never in FilterSignatureAlgorithms' result.
        /// </summary>
        public static string[] FilterHostKeyAlgorithms(string[] algorithms)
		{
			return AlgorithmNames.FilterAlgorithms(algorithms, "public key", AlgorithmNames.GetHostKeyAlgorithms());
		}
        public static string[] FilterSignatureAlgorithms(string[] algorithms)
		{
			return AlgorithmNames.FilterAlgorithms(algorithms, "public key authentication signature", AlgorithmNames.GetPublicKeySignatureAlgorithms());
		}
        /// <summary>
        /// Uses the same provider.V checks as GetHostKeyAlgorithms but yields a narrower set: RSA
        /// puts "ssh-rsa" first and adds no certificate name, and EdDSA adds only "ssh-ed25519".
        /// </summary>
        public static string[] GetPublicKeySignatureAlgorithms()
		{
			CryptoProvider provider = CryptoProvider.i();
			ObjectList3 list = new ObjectList3();
			if (provider.V("RSA"))
			{
				list.Add("ssh-rsa");
				list.Add("rsa-sha2-256");
				list.Add("rsa-sha2-512");
				list.Add("x509v3-sign-rsa");
			}
			if (provider.V("DSA"))
			{
				list.Add("ssh-dss");
				list.Add("x509v3-sign-dss");
			}
			if (provider.V("ECDSA"))
			{
				list.Add("ecdsa-sha2-nistp256");
				list.Add("ecdsa-sha2-nistp384");
				list.Add("ecdsa-sha2-nistp521");
			}
			if (provider.V("EdDSA"))
			{
				list.Add("ssh-ed25519");
			}
			return (string[])list.ToArray(typeof(string));
		}
        /// <summary>
        /// For each requested entry, the first supported entry for which StringUtil2.Gd holds is
        /// added, so each request adds at most one name and the output follows request order. Added
        /// strings come from supported, not from requested. Requests with no match are dropped
        /// without notice, and a request listed twice adds its match twice.
        /// </summary>
        public static string[] FilterAlgorithms(string[] requested, string kind, string[] supported)
		{
			ObjectList3 list = new ObjectList3();
			// A null or empty request is treated as "no preference". It yields "none" when the
			// supported list starts with it, which holds for compression; the cipher and MAC
			// wrappers substitute their preference order for an empty request. Key
			// exchange, host key and signature lists never start with "none", so they throw.
			if (requested != null && requested.Length != 0)
			{
				for (int i = 0; i < requested.Length; i++)
				{
					string text = requested[i];
					// Because of the break below, later supported entries are never tried for the
					// same request, even if Gd would also hold for them.
					for (int j = 0; j < supported.Length; j++)
					{
						if (StringUtil2.Gd(text, supported[j]))
						{
							list.Add(supported[j]);
							break;
						}
					}
				}
			}
			else if (StringUtil2.Gd("none", supported[0]))
			{
				// The else-if test above reads supported[0] with no length check, so an empty
				// request needs a non-empty supported array to reach either this line or the
				// exception below.
				list.Add("none");
			}
			// An empty result is never returned: when nothing matches, or an empty request meets a
			// supported list not starting with "none", this throws instead.
			if (list.Count == 0)
			{
				// The message shows both sides, the request and the supported names, each joined
				// through StringUtil2.GT with ",". requested can still be null here.
				string text = string.Concat(new string[]
				{
					"There were no known ",
					kind,
					" algorithms in algorithm list \"",
					StringUtil2.GT(requested, ","),
					"\". Please use one of the following algorithms: \"",
					StringUtil2.GT(supported, ","),
					"\"."
				});
				// Every filter in this class fails with code 1005, and only the kind text in the
				// message tells them apart.
				throw new EdiException(1005, text);
			}
			return (string[])list.ToArray(typeof(string));
		}
        /// <summary>
        /// Any size outside 1024 to 8192, or above 4096 while EmptyBytes.hmp is true, becomes 2048.
        /// In-range sizes are returned as given, with no rounding. Examples: 512 gives 2048; 6144
        /// stays 6144 when hmp is false but gives 2048 when it is true; 1500 stays 1500.
        /// </summary>
        public static int NormalizeRsaKeySize(int size)
		{
			if (size < 1024 || size > 8192 || (EmptyBytes.hmp && size > 4096))
			{
				size = 2048;
			}
			return size;
		}
        /// <summary>
        /// Uses the same bounds as NormalizeRsaKeySize, but the fallback is the largest allowed
        /// size instead of 2048: 8192 normally and 4096 when EmptyBytes.hmp is true. Examples: 512
        /// or 16384 gives 8192 with hmp false and 4096 with hmp true; 3072 stays 3072 either way.
        /// </summary>
        public static int NormalizeDhKeySize(int size)
		{
			if (size < 1024 || size > 8192 || (EmptyBytes.hmp && size > 4096))
			{
				size = ((!EmptyBytes.hmp) ? 8192 : 4096);
			}
			return size;
		}
    }
}
