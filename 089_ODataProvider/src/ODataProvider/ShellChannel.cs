/*
 * Drives an interactive remote shell. Start opens a pty, on by default, and sends a "shell"
 * request. If a prompt pattern or expect text is set, it then pumps events until the first prompt
 * arrives. The parameterless UsesPty sends the stored command and, in phase 2, pumps events until
 * output matches. ReceiveData builds up output in promptBuffer, answers password and passphrase
 * prompts with the configured responses, and sets finished when the prompt or expect text matches.
 * The output filter rewrites stdout and stderr before delivery. In non-blocking mode Flush
 * advances one pass, and completion is reported through FireCommandComplete.
 */
using System;

namespace ODataProvider
{
    internal sealed class ShellChannel : SessionChannel
    {
        /// <summary>
        /// Optional transform applied to each stdout and stderr chunk; when null, data passes
        /// through unchanged.
        /// </summary>
        private DataFilter outputFilter;

        private byte[] passwordPrompt = EmptyBytes.Value;

        private byte[] passwordResponse = EmptyBytes.Value;

        private byte[] passphrasePrompt = EmptyBytes.Value;

        private byte[] passphraseResponse = EmptyBytes.Value;

        /// <summary>
        /// Together with expectText, decides whether commands wait for matching output; when both
        /// are empty a command counts as done once it is sent.
        /// </summary>
        private byte[] promptPattern = EmptyBytes.Value;

        private string expectText = "";

        /// <summary>
        /// Holds output received since the current command was sent and is searched for prompts;
        /// each new command clears it.
        /// </summary>
        private ByteBuffer promptBuffer = new ByteBuffer();

        public ShellChannel(string n) : base(n)
        {
        }

        public void SetPasswordPrompt(byte[] n)
        {
            passwordPrompt = n;
        }

        public void SetPasswordResponse(byte[] n)
        {
            passwordResponse = n;
        }

        public void SetPassphrasePrompt(byte[] n)
        {
            passphrasePrompt = n;
        }

        public void SetPassphraseResponse(byte[] n)
        {
            passphraseResponse = n;
        }

        public void SetPromptPattern(byte[] n)
        {
            promptPattern = n;
        }

        public void SetExpectText(string n)
        {
            expectText = n;
        }

        public byte[] GetPasswordPrompt()
        {
            return passwordPrompt;
        }

        public byte[] GetPasswordResponse()
        {
            return passwordResponse;
        }

        public byte[] GetPassphrasePrompt()
        {
            return passphrasePrompt;
        }

        /// <summary>
        /// Returns passphraseResponse. It hides the base string GetTerminalType, so code that needs
        /// the terminal type calls base.GetTerminalType().
        /// </summary>
        public byte[] GetTerminalType()
        {
            return passphraseResponse;
        }

        /// <summary>
        /// Returns promptPattern and hides the base GetCommand; the command string is read through
        /// base.GetCommand().
        /// </summary>
        public byte[] GetCommand()
        {
            return promptPattern;
        }

        public string GetExpectText()
        {
            return expectText;
        }

        public ByteBuffer GetPromptMatcher()
        {
            return promptBuffer;
        }

        public void SetOutputFilter(DataFilter n)
        {
            outputFilter = n;
        }

        public DataFilter GetOutputFilter()
        {
            return outputFilter;
        }

        /// <summary>
        /// Restores the pty defaults that SessionChannel.Reset leaves alone and clears the prompt
        /// settings and buffer; base.Reset then clears the command and stdin state.
        /// </summary>
        public override void Reset()
        {
            SetUsePty(true);
            SetTerminalType("vt100");
            SetTerminalWidth(80);
            SetState(24);
            SetAgentForwarding(false);
            SetTerminalModes(EmptyBytes.Value);
            passwordPrompt = EmptyBytes.Value;
            passwordResponse = EmptyBytes.Value;
            passphrasePrompt = EmptyBytes.Value;
            passphraseResponse = EmptyBytes.Value;
            promptPattern = EmptyBytes.Value;
            expectText = "";
            promptBuffer.Clear();
            base.Reset();
        }

        public override void Start(SshConnection n)
        {
            base.Start(n);
            // base.UsesPty() is needed because the parameterless UsesPty in this class is the
            // string-returning command runner.
            if (base.UsesPty())
            {
                n.RequestPty(this, base.GetTerminalType(), GetTerminalWidth(), GetState(), IsAgentForwarding(), StringHelper.FromBytes(GetTerminalModes()));
            }
            n.SendChannelRequest(this, "shell", null);
            // Waiting for the first prompt keeps the first command from being sent before the
            // shell is ready; with no pattern or expect text, Start returns at once.
            if (promptPattern.Length != 0 || (expectText != null && expectText.Length > 0))
            {
                while (!IsFinished())
                {
                    Owner.DoEvents();
                }
            }
            // Clearing the flag and the buffer keeps the startup prompt from counting as the end
            // of the first command.
            SetFinished(false);
            GetPromptMatcher().Clear();
            Phase = 0;
        }

        public override void CopyFrom(ChannelBase n)
        {
            passwordPrompt = ((ShellChannel)n).passwordPrompt;
            passwordResponse = ((ShellChannel)n).passwordResponse;
            passphrasePrompt = ((ShellChannel)n).passphrasePrompt;
            passphraseResponse = ((ShellChannel)n).passphraseResponse;
            promptPattern = ((ShellChannel)n).promptPattern;
            expectText = ((ShellChannel)n).expectText;
            // The matcher buffer is shared by reference with the source channel.
            promptBuffer = ((ShellChannel)n).promptBuffer;
            outputFilter = ((ShellChannel)n).outputFilter;
            base.CopyFrom(n);
        }

        public override void Flush()
        {
            // Each call runs one pass of the command runner; its returned id is not used here.
            if (IsNonBlocking)
            {
                UsesPty();
            }
        }

        public string UsesPty()
        {
            do
            {
                try
                {
                    switch (Phase)
                    {
                        case 0:
                            LastError = null;
                            // If no command is set, nothing is sent; non-blocking mode keeps phase 0
                            // and blocking mode returns at once.
                            if (!StringHelper.IsNullOrEmpty(base.GetCommand()))
                            {
                                if (IsNonBlocking)
                                {
                                    ChannelId = Owner.NextChannelId();
                                }
                                // Clearing finished and the buffer before sending means only this
                                // command's output can end it. The phase then goes straight from 0
                                // to 2; there is no phase 1.
                                SetFinished(false);
                                GetPromptMatcher().Clear();
                                byte[] array = StringHelper.ToBytes(base.GetCommand());
                                Send(array, 0, array.Length);
                                Phase = 2;
                            }
                            else if (!IsNonBlocking)
                            {
                                Phase = 3;
                            }
                            break;
                        case 2:
                            // A blocking call pumps events until ReceiveData sets finished. A
                            // non-blocking call pumps once per pass and moves to phase 3 only
                            // after a match.
                            if (promptPattern.Length != 0 || (expectText != null && expectText.Length > 0))
                            {
                                do
                                {
                                    Owner.DoEvents();
                                }
                                while (!IsNonBlocking && !IsFinished());
                                if (IsFinished())
                                {
                                    Phase = 3;
                                }
                            }
                            else
                            {
                                Phase = 3;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are wrapped as a ProtocolException, reported, and sent to phase 3 so
                    // the run still completes.
                    if (ex is ProtocolException)
                    {
                        LastError = (ProtocolException)ex;
                    }
                    else
                    {
                        LastError = new ProtocolException(ex);
                    }
                    Owner.FireError(ChannelId, LastError.GetCode(), LastError.GetDescription());
                    Phase = 3;
                }
                if (Phase == 3)
                {
                    // Clearing the command makes later non-blocking passes stay idle in phase 0
                    // until a new command is set.
                    if (IsNonBlocking)
                    {
                        var n = (LastError != null) ? LastError.GetCode() : 0;
                        var str = (LastError != null) ? LastError.GetDescription() : "";
                        Owner.FireCommandComplete(ChannelId, n, str, GetExitStatus());
                        SetCommand("");
                    }
                    Phase = 0;
                    break;
                }
            }
            while (!IsNonBlocking);
            // Blocking callers get the stored error as an exception after the phase has been
            // reset.
            if (!IsNonBlocking && LastError != null)
            {
                throw LastError;
            }
            return ChannelId;
        }

        /// <summary>
        /// Stderr goes straight to the owner and is never added to promptBuffer, so it cannot
        /// complete a command.
        /// </summary>
        public override void ReceiveStderr(byte[] n)
        {
            if (Owner != null)
            {
                Owner.FireStderr(ChannelId, this, n);
            }
        }

        public override void ReceiveData(byte[] n)
        {
            // The owner receives stdout before prompt matching, so a chunk that contains the
            // prompt is still delivered.
            base.ReceiveData(n);
            if (promptPattern.Length != 0 || (expectText != null && expectText.Length > 0))
            {
                promptBuffer.Append(n);
                // Each chunk is tested against the whole buffered tail. A password prompt is
                // checked before a passphrase prompt, and answering either leaves finished
                // unchanged.
                if (EndsWithPrompt(promptBuffer.ToArray(), passwordPrompt))
                {
                    Write(WithLineTerminator(passwordResponse));
                }
                else if (EndsWithPrompt(promptBuffer.ToArray(), passphrasePrompt))
                {
                    Write(WithLineTerminator(passphraseResponse));
                }
                else
                {
                    SetFinished(EndsWithPrompt(promptBuffer.ToArray(), promptPattern) || MatchesExpectText(promptBuffer.ToArray(), expectText));
                }
                promptBuffer.Discard(n);
            }
        }

        public override void OnData(AmqpBuffer n)
        {
            // The filter runs before ReceiveData, so prompt matching sees the filtered bytes.
            var array = n.ReadBytes();
            if (outputFilter != null)
            {
                array = outputFilter.Apply(array);
            }
            ReceiveData(array);
        }

        public override void OnExtendedData(AmqpBuffer n)
        {
            var num = n.ReadInt();
            if (num == 1)
            {
                var array = n.ReadBytes();
                if (outputFilter != null)
                {
                    array = outputFilter.Apply(array);
                }
                ReceiveStderr(array);
                return;
            }
            Owner.FireError(ChannelId, 304, "Unexpected channel extended data type: " + num + ".");
        }

        /// <summary>
        /// Decodes the response, appends the line terminator if it is missing, and encodes it
        /// again; for example, "pw" becomes "pw" followed by the terminator.
        /// </summary>
        private byte[] WithLineTerminator(byte[] n)
        {
            var text = StringHelper.FromBytes(n);
            if (!text.EndsWith(GetLineTerminator(), StringComparison.Ordinal))
            {
                text += GetLineTerminator();
            }
            return StringHelper.ToBytes(text);
        }

        /// <summary>
        /// An empty pattern never matches. If the raw tail does not match, trailing spaces (byte
        /// 32) are trimmed and the match is tried again. For example, "host$  " against "$" fails
        /// at first, then "host$" matches. A buffer made only of spaces, or one with no trailing
        /// spaces, gets no second try.
        /// </summary>
        private bool EndsWithPrompt(byte[] n, byte[] p)
        {
            if (p.Length == 0)
            {
                return false;
            }
            var flag = ByteBuffer.EndsWith(n, p);
            if (!flag)
            {
                var i = n.Length;
                while (i > 0 && n[i - 1] == 32)
                {
                    i--;
                }
                if (i > 0 && i < n.Length)
                {
                    var array = new byte[i];
                    Clock2.Copy(n, 0, array, 0, i);
                    flag = ByteBuffer.EndsWith(array, p);
                }
            }
            return flag;
        }

        /// <summary>
        /// A null or empty expect text never matches. Otherwise the whole decoded buffer is tested
        /// with a PatternMatcher built from the text and option 2.
        /// </summary>
        private bool MatchesExpectText(byte[] n, string p)
        {
            if (p != null && p.Length > 0)
            {
                var text = new PatternMatcher(p, 2);
                return text.IsMatch(StringHelper.FromBytes(n));
            }
            return false;
        }
    }
}
