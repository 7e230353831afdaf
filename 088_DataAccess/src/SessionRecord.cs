/*
 * Holds the fields of a session record and converts it to and from its fixed layout. ReadSession
 * parses one starting at its marker byte, and WriteSession appends one starting with X. Reset
 * supplies the defaults both rely on. The getters and setters map the stored letters and level
 * numbers to small integer codes and back. The level decides whether the position after the credit
 * carries the authentication flag or is reserved.
 */
namespace DataAccess
{
    sealed class SessionRecord
    {
        string remoteSsid;
        string remotePassword;
        string userData;
        string restartFlag;
        string compressionFlag;
        string specialLogicFlag;
        string sendReceive;
        string authentication;
        int level;
        int bufferSize;
        int credit;
        byte[] terminator;
        //-------------------------------------------------------------------------------
        public SessionRecord()
        {
            Reset();
        }
        public void Reset()
        {
            remoteSsid = "";
            remotePassword = "";
            userData = "";
            restartFlag = "Y";
            compressionFlag = "N";
            specialLogicFlag = "N";
            sendReceive = "B";
            authentication = "N";
            level = 1;
            bufferSize = 2048;
            credit = 99;
            terminator = EmptyBytes.Terminator;
        }
        //-------------------------------------------------------------------------------
        public string GetRemoteSsid()
        {
            return remoteSsid;
        }
        public string GetRemotePassword()
        {
            return remotePassword;
        }
        public string GetSendFlag()
        {
            return restartFlag;
        }
        public int GetCapabilityCode()
        {
            // B maps to 0, S to 1 and R to 2, ignoring case; any other value also gives 0, the
            // same as B.
            var bool_ = StringUtil2.EqualsIgnoreCase(sendReceive, "B");
            if (bool_)
            {
                return 0;
            }
            var bool_2 = StringUtil2.EqualsIgnoreCase(sendReceive, "S");
            if (bool_2)
            {
                return 1;
            }
            var bool_3 = StringUtil2.EqualsIgnoreCase(sendReceive, "R");
            if (bool_3)
            {
                return 2;
            }
            return 0;
        }
        public int GetBufferSize()
        {
            return bufferSize;
        }
        public int GetCredit()
        {
            return credit;
        }
        public int GetFormatCode()
        {
            // Levels 1, 2, 4 and 5 map to codes 0–3; every other level, including 3, maps to 3
            // like level 5.
            var num = level;
            switch (num)
            {
                case 1:
                    return 0;
                case 2:
                    return 1;
                case 4:
                    return 2;
                case 5:
                    return 3;
                default:
                    return 3;
            }
        }
        public bool IsCreditEnabled()
        {
            // Reports the authentication flag at any level, while UsesAuthentication also requires
            // level 5 or higher.
            return IsYes(authentication);
        }

        public void SetRemoteSsid(string a)
        {
            remoteSsid = a;
        }

        public void SetRemotePassword(string a)
        {
            remotePassword = a;
        }

        public void SetSendFlag(string a)
        {
            restartFlag = a;
        }

        public void SetCapabilityCode(int a)
        {
            // 0, 1 and 2 select B, S and R; any other value falls back to B, so setting and then
            // getting returns the same code only for 0–2.
            var flag = a == 0;
            if (flag)
            {
                sendReceive = "B";
                return;
            }

            var flag2 = a == 2;
            if (flag2)
            {
                sendReceive = "R";
                return;
            }

            var flag3 = a == 1;
            if (flag3)
            {
                sendReceive = "S";
                return;
            }

            sendReceive = "B";
        }

        public void SetBufferSize(int a)
        {
            bufferSize = a;
        }

        public void SetCredit(int a)
        {
            credit = a;
        }

        public void SetFormatCode(int a)
        {
            var num = a;
            // The reverse of GetFormatCode for codes 0–3; any other code sets level 5, so
            // GetFormatCode then reports 3.
            switch (num)
            {
                case 0:
                    level = 1;
                    break;
                case 1:
                    level = 2;
                    break;
                case 2:
                    level = 4;
                    break;
                case 3:
                    level = 5;
                    break;
                default:
                    level = 5;
                    break;
            }
        }

        public void SetCreditEnabled(bool a)
        {
            authentication = ToYesNo(a);
        }

        bool IsYes(string a)
        {
            return StringUtil2.EqualsIgnoreCase(a, "Y");
        }

        string ToYesNo(bool a)
        {
            var flag = !a;
            if (flag)
            {
                return "N";
            }
            return "Y";
        }

        //-------------------------------------------------------------------------------
        public bool UsesAuthentication()
        {
            // Both conditions must hold, so levels below 5 give false even when the flag is Y;
            // WriteSession consults this only from level 5.
            return level >= 5 && IsYes(authentication);
        }
        //-------------------------------------------------------------------------------
        public void ReadSession(byte[] a, int i)
        {
            // Parses a record whose marker byte is at a[i]. The fields are a level digit at 1,
            // SSID at 2 (25), password at 27 (8), buffer size at 35 (5 digits), four one-character
            // flags at 40–43, credit at 44 (3 digits), the authentication flag at 47 from level 5
            // only, user data at 52 (8) and one terminator byte at 60. Reset runs first, so below
            // level 5 authentication stays N. A non-numeric level, size or credit makes int.Parse
            // throw.
            Reset();
            level = int.Parse(StringUtil2.GetString(a, i + 1, 1));
            remoteSsid = StringUtil2.GetString(a, i + 2, 25).Trim();
            remotePassword = StringUtil2.GetString(a, i + 27, 8).Trim();
            bufferSize = int.Parse(StringUtil2.GetString(a, i + 35, 5));
            sendReceive = StringUtil2.GetString(a, i + 40, 1).Trim();
            compressionFlag = StringUtil2.GetString(a, i + 41, 1).Trim();
            restartFlag = StringUtil2.GetString(a, i + 42, 1).Trim();
            specialLogicFlag = StringUtil2.GetString(a, i + 43, 1).Trim();
            credit = int.Parse(StringUtil2.GetString(a, i + 44, 3));
            var flag = level >= 5;
            if (flag)
            {
                authentication = StringUtil2.GetString(a, i + 47, 1).Trim();
            }

            userData = StringUtil2.GetString(a, i + 52, 8).Trim();
            terminator = StringUtil2.CopyRange(a, i + 60, 1);
        }
        public void WriteSession(PacketBuffer a)
        {
            // Writes the same layout back, marker X first. The level is written with no padding,
            // and the compression, restart and special-logic flags with no width check, so each
            // must already be one character for later fields to land at ReadSession's offsets.
            a.WriteString("X");
            a.WriteString(string.Concat(level));
            a.WriteFixedString(remoteSsid, 25, "Remote SSID code");
            a.WriteFixedString(remotePassword, 8, "Remote Password");
            a.WriteFixedNumber(bufferSize, 5, "Data Exchange Buffer Size");
            a.WriteFixedString(sendReceive, 1, "Send/Receive Capabilities");
            a.WriteString(compressionFlag);
            a.WriteString(restartFlag);
            a.WriteString(specialLogicFlag);
            a.WriteFixedNumber(credit, 3, "Credit");
            // Below level 5 the authentication position is part of five reserved spaces; from
            // level 5 it holds Y or N from UsesAuthentication, followed by four spaces.
            var flag = level < 5;
            if (flag)
            {
                a.WriteFixedString("", 5, "Reserved");
            }
            else
            {
                a.WriteString(UsesAuthentication() ? "Y" : "N");
                a.WriteFixedString("", 4, "Reserved");
            }
            a.WriteFixedString(userData, 8, "User Data");
            // The terminator is whatever Reset or the last ReadSession stored, written as is.
            a.WriteBytes(terminator);
        }
        public bool HasSendOrReceive()
        {
            // True for B or R in any case, so S and unknown values give false.
            return StringUtil2.EqualsIgnoreCase(sendReceive, "B") || StringUtil2.EqualsIgnoreCase(sendReceive, "R");
        }
    }
}
