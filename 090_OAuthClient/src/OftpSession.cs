using System;
using System.IO;
using System.Net.Sockets;

namespace OAuthClient
{

	/// <summary>
	/// Handles one OFTP session over a socket connection. It is derived from the
	/// session base class and overrides the methods which handle the individual
	/// commands of the OFTP protocol.
	/// </summary>
	internal sealed class OftpSession : SessionBase2
	{
		private OdetteServer server;
		private int packetOffset;
		private int headerOffset;
		private int readState;
		private int currentTransaction;
		private int encryptionAlgorithm;
		private int receiptHashAlgorithm;
		private int securityLevel;
		private bool compressFiles;
		private bool overwrite;
		private bool transferActive;
		private bool fileReceived;
		private bool receiptRequested;
		private bool isSpeaker;
		private bool receiving;
		private bool transferEnabled;
		private bool readyToReceive;
		private int creditCounter;
		private int maxRecordSize;
		private int recordCount;
		private int restartPosition;
		private int recordFormat;
		private long bytesSent;
		private long bytesReceived;
		private DataStream outputStream;
		private IProgressHandler encryptionCertificate;
		private IProgressHandler signerCertificate;
		private IProgressHandler receiptCertificate;
		private IProgressHandler sessionCertificate;
		private IProgressHandler partnerEncryptionCertificate;
		private IProgressHandler verifyCertificate;
		private string slot2Id;
		private int slot2IdType;
		private string slot2Name;
		private string slot2Membership;
		private string slot10Id;
		private int slot10IdType;
		private string slot10Name;
		private string slot10Membership;
		private string slot4Id;
		private int slot4IdType;
		private string slot4Name;
		private string slot4Membership;
		private string slot3Id;
		private int slot3IdType;
		private string slot3Name;
		private string slot3Membership;
		private string slot1Id;
		private int slot1IdType;
		private string slot1Name;
		private string slot1Membership;
		private int activeSlot;
		private DateFormatter fileTimestamp;
		private bool fileAccepted;
		private bool fileRefused;
		private int protocolState;
		private DataStream uploadStream;
		private byte[] uploadData;
		private DataStream receiveStream;
		private string remoteFileName;
		private byte[] packet = ConfigBase.Q;
		private byte[] header = new byte[4];
		private byte[] challenge = ConfigBase.Q;
		private int protocolVersion = 3;
		private bool changeDirection = true;
		private bool restartAllowed = true;
		private string processedFileName = "";
		private string encodedFilePath = "";
		private string userData = "";
		private string peerId = "";
		private string tempPath = "";
		private string downloadDirectory = ".";
		private string[] receivePath = new string[1];
		private string tempReceiveFile = "";
		private string fileDescription = "";
		private string sendFileName = "";
		private string virtualFileName = "";
		private string sendingFileDateTime = "";
		private SessionHeader sendHeader = new SessionHeader();
		private SessionHeader receiveHeader = new SessionHeader();
		private ConnectionAttributes localAttributes = new ConnectionAttributes();
		private ConnectionAttributes remoteAttributes = new ConnectionAttributes();
		private ReceiptRecord localReceipt = new ReceiptRecord();
		private ReceiptRecord remoteReceipt = new ReceiptRecord();
		private NegativeAnswerRecord negativeAnswer = new NegativeAnswerRecord();
		private string remoteId = "";
		private string remotePassword = "";
		private string answerReasonCode = "";
		private string answerReasonText = "";
		private int fileHashAlgorithm = 1;

		internal OftpSession(OdetteServer owner, Socket socket, object state, string name) : base(owner, socket, state, name)
		{
			server = owner;
			nx(4);
			nq(3305);
			ResetSendingState();
		}

		/// <summary>
		/// Sets the stream with the data to upload.
		/// </summary>
		/// <param name="stream">The stream with the data to upload.</param>
		public  override void  SetUploadStream(DataStream stream)
		{
			uploadStream = stream;
		}

		/// <summary>
		/// Retrieves the header of the received file.
		/// </summary>
		/// <returns>The header of the received file.</returns>
		public  SessionHeader GetReceiveHeader()
		{
			return receiveHeader;
		}

		/// <summary>
		/// Retrieves the local connection attributes.
		/// </summary>
		/// <returns>The local connection attributes.</returns>
		public  ConnectionAttributes GetConnectionInfo()
		{
			return localAttributes;
		}

		/// <summary>
		/// Retrieves the connection attributes received from the remote.
		/// </summary>
		/// <returns>The remote connection attributes.</returns>
		public  ConnectionAttributes GetReceivedAttributes()
		{
			return remoteAttributes;
		}

		/// <summary>
		/// Retrieves the active endpoint slot.
		/// </summary>
		/// <returns>The active endpoint slot.</returns>
		public  int GetActiveSlot()
		{
			return activeSlot;
		}

		/// <summary>
		/// Sets the active endpoint slot.
		/// </summary>
		/// <param name="slot">The endpoint slot.</param>
		public  void  SetActiveSlot(int slot)
		{
			activeSlot = slot;
		}

		/// <summary>
		/// Get an object which encapsulates the endpoint of a slot.
		/// </summary>
		/// <returns>The endpoint object</returns>
		public  IProgressHandler GetPartyInfo(int slot)
		{
			IProgressHandler info = null;
			
			switch (slot)
			{
				case 0:
					if (slot1Id != null)
						info = new IProgressHandler(slot1IdType, slot1Id, slot1Name, slot1Membership);
					break;
				case 1:
					if (slot1Id != null)
						info = new IProgressHandler(slot1IdType, slot1Id, slot1Name, slot1Membership);
					break;
				case 2:
					if (slot2Id != null)
						info = new IProgressHandler(slot2IdType, slot2Id, slot2Name, slot2Membership);
					break;
				case 3:
					if (slot3Id != null)
						info = new IProgressHandler(slot3IdType, slot3Id, slot3Name, slot3Membership);	
					break;
				case 4:
					if (slot4Id != null)
						info = new IProgressHandler(slot4IdType, slot4Id, slot4Name, slot4Membership);
					break;
				case 10:
					if (slot10Id != null)	
						info = new IProgressHandler(slot10IdType, slot10Id, slot10Name, slot10Membership);
					break;
			}
			
			if (server != null)
			{
				if (info == null)
					info = server.GetMessageByCode(slot);
				else
					server.SendCheckCertificate(info);
			}

			return info;
		}

		/// <summary>
		/// Set the endpoint address.
		/// </summary>
		/// <param name="value">The address of the endpoint.</param>
		public  void  SetSlotName(string value)
		{
			int slot = activeSlot;

			switch (slot)
			{

				case 0: slot1Id = slot2Id = slot3Id = slot4Id = value; slot10Id = null; break;
				case 1: slot1Id = value; break;
				case 2: slot2Id = value; break;
				case 3: slot3Id = value; break;
				case 4: slot4Id = value; break;
				case 10: slot10Id = value; break;
				default: break;
			}
		}

		/// <summary>
		/// Set the endpoint identifier type.
		/// </summary>
		/// <param name="value">The identifier type of the endpoint.</param>
		public  void  SetSlotIdType(int value)
		{
			int slot = activeSlot;

			switch (slot)
			{

				case 0: slot4IdType = slot3IdType = slot2IdType = slot1IdType = value; slot10IdType = 0; break;
				case 1: slot1IdType = value; break;
				case 2: slot2IdType = value; break;
				case 3: slot3IdType = value; break;
				case 4: slot4IdType = value; break;
				case 10: slot10IdType = value; break;
				default: break;
			}
		}

		/// <summary>
		/// Set the endpoint name.
		/// </summary>
		/// <param name="value">The name of the endpoint.</param>
		public  void  SetSlotSecret(string value)
		{
			int slot = activeSlot;

			switch (slot)
			{

				case 0: slot1Name = slot2Name = slot3Name = slot4Name = value; slot10Name = null; break;
				case 1: slot1Name = value; break;
				case 2: slot2Name = value; break;
				case 3: slot3Name = value; break;
				case 4: slot4Name = value; break;
				case 10: slot10Name = value; break;
				default: break;
			}
		}

		/// <summary>
		/// Set the endpoint membership.
		/// </summary>
		/// <param name="value">The membership of the endpoint.</param>
		public  void  SetSlotCertificate(string value)
		{
			int slot = activeSlot;

			switch (slot)
			{

				case 0: slot1Membership = slot2Membership = slot3Membership = slot4Membership = value; slot10Membership = null; break;
				case 1: slot1Membership = value; break;
				case 2: slot2Membership = value; break;
				case 3: slot3Membership = value; break;
				case 4: slot4Membership = value; break;
				case 10: slot10Membership = value; break;
				default: break;
			}
		}

		/// <summary>
		/// Set the file hash algorithm to use for receipts.
		/// </summary>
		/// <param name="algorithm">0=SHA1, 1=SHA256, 2=SHA512</param>
		public  void  SetReceiptHashAlgorithm(int algorithm)
		{
			if (algorithm < 0 || algorithm > 2)
			{
				throw new CryptoException(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			else
			{
				receiptHashAlgorithm = algorithm;
			}
		}
		
		/// <summary>
		/// Get the file hash algorithm for new files.
		/// </summary>
		/// <returns>0=SHA1, 1=SHA256, 2=SHA512</returns>
		public  int GetFileHashAlgorithm()
		{
			return fileHashAlgorithm;
		}
		
		/// <summary>
		/// Set the file hash algorithm for new files.
		/// </summary>
		/// <param name="algorithm">0=SHA1, 1=SHA256, 2=SHA512</param>
		public  void  SetFileHashAlgorithm(int algorithm)
		{
			if (algorithm < 0 || algorithm > 2)
			{
				throw new CryptoException(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
			}
			else
			{
				fileHashAlgorithm = algorithm;
			}
		}
		
		/// <summary>
		/// Gets the name of a file hash algorithm value.
		/// </summary>
		/// <param name="algorithm">0=SHA1, 1=SHA256, 2=SHA512</param>
		private string GetHashAlgorithmName(int algorithm)
		{
			switch (algorithm)
			{
				case 0: return "SHA1";
				case 1: return "SHA256";
				case 2: return "SHA512";
			}
			
			return "";
		}

		/// <summary>
		/// Returns the description for new file.
		/// </summary>
		/// <returns>The description value.</returns>
		public  string GetFileDescription()
		{
			return fileDescription;
		}

		/// <summary>
		/// Sets the description for new file.
		/// </summary>
		/// <param name="description">The new description value.</param>
		public  void  SetFileDescription(string description)
		{
			fileDescription = description;
		}

		/// <summary>
		/// Returns whether the transmission is complete.
		/// </summary>
		public  override bool IsTransferComplete()
		{
			return isSpeaker && protocolState == 2;
		}

		/// <summary>
		/// Gets the restart allowed setting.
		/// </summary>
		public  bool IsRestartAllowed()
		{
			return restartAllowed;
		}

		/// <summary>
		/// Sets the restart allowed setting.
		/// </summary>
		public  void  SetRestartAllowed(bool value)
		{
			restartAllowed = value;
		}

		/// <summary>
		/// Gets the file accepted flag.
		/// </summary>
		public  bool IsFileAccepted()
		{
			return fileAccepted;
		}

		/// <summary>
		/// Sets the file accepted flag.
		/// </summary>
		public  void  SetFileAccepted(bool value)
		{
			fileAccepted = value;
		}

		/// <summary>
		/// Gets the file refused flag.
		/// </summary>
		public  bool IsFileRefused()
		{
			return fileRefused;
		}

		/// <summary>
		/// Sets the file refused flag.
		/// </summary>
		public  void  SetFileRefused(bool value)
		{
			fileRefused = value;
		}

		/// <summary>
		/// Sends a Change Direction command to the remote host.
		/// </summary>
		public  void  SendReadyAck()
		{
			SendCommand(82);
		}

		/// <summary>
		/// Returns whether secure authentication is enabled.
		/// </summary>
		public  bool IsEncryptionEnabled()
		{
			return localAttributes.i();
		}

		/// <summary>
		/// Sets whether secure authentication is enabled.
		/// </summary>
		/// <param name="value">The secure authentication flag</param>
		public  void  SetEncryptionEnabled(bool value)
		{
			localAttributes.F(value);
		}

		/// <summary>
		/// Returns the restart supported flag.
		/// </summary>
		/// <returns>The restart supported flag (Y/N)</returns>
		public  string GetRestartSupported()
		{
			return localAttributes.M();
		}


		/// <summary>
		/// Sets the restart supported flag.
		/// </summary>
		/// <param name="value">The restart supported flag</param>
		public  void  SetRestartSupported(string value)
		{
			localAttributes.E(value);
		}

		/// <summary>
		/// Returns the peer identifier.
		/// </summary>
		/// <returns>The peer identifier</returns>
		public  string GetPeerId()
		{
			return peerId;
		}

		/// <summary>
		/// Sets the peer identifier.
		/// </summary>
		/// <param name="value">The peer identifier</param>
		public  void  SetPeerId(string value)
		{
			peerId = value;
		}

		/// <summary>
		/// Returns the OFTP server provided name.
		/// </summary>
		public  string GetLocalId()
		{
			return localAttributes.c();
		}

		/// <summary>
		/// Sets the OFTP server provided name.
		/// </summary>
		/// <param name="value">The OFTP name string.</param>
		public  void  SetLocalId(string value)
		{
			localAttributes.c(value);
		}

		/// <summary>
		/// Returns the temporary path to use while encoding files.
		/// </summary>
		public  string GetTempPath()
		{
			return tempPath;
		}

		/// <summary>
		/// Sets the temporary path to use while encoding files.
		/// </summary>
		/// <param name="path">The path to store temporary files while encoding</param>
		public  void  SetTempPath(string path)
		{
			tempPath = path;
		}

		/// <summary>
		/// Sets the user data.
		/// </summary>
		/// <param name="value">The user data</param>
		public  void  SetUserData(string value)
		{
			userData = value;
		}

		/// <summary>
		/// Returns the OFTP server provided credit limit.
		/// </summary>
		public  int GetCreditCount()
		{
			return localAttributes.Y();
		}


		/// <summary>
		/// Sets the OFTP server provided credit limit.
		/// </summary>
		/// <param name="credit">The OFTP credit limit</param>
		public  void  SetCreditCount(int credit)
		{
			localAttributes.N(credit);
		}

		/// <summary>
		/// Returns whether the connection state differs from 3.
		/// </summary>
		public  bool IsLegacyVersion()
		{
			return xo() != 3;
		}
		
		/// <summary>
		/// Returns the OFTP server provided version level.
		/// </summary>
		public  int GetProtocolVersion()
		{
			return this.protocolVersion;
		}

		/// <summary>
		/// Sets the OFTP server provided version level.
		/// </summary>
		/// <param name="version">The OFTP version level</param>
		public  void  SetProtocolVersion(int version)
		{
			this.protocolVersion = version;
			localAttributes.k(version);
		}
		
		
		/// <summary>
		/// Returns the OFTP server provided date/time.
		/// </summary>
		public  string GetFileTimestampText()
		{
			if (fileTimestamp == null) return "";
			if (this.protocolVersion < 2) return new DateFormatter(DateFormatter.S(fileTimestamp.P("MM/dd/yyyy HH:mm:ss"), false)).P(server.GetVirtualFileDateFormat());
			else return fileTimestamp.P(server.GetVirtualFileDateFormat());
		}

		/// <summary>
		/// Sets the record format.
		/// </summary>
		/// <param name="format">The record format.</param>
		public  void  SetRecordFormat(int format)
		{
			if (format < 0 || format > 3) format = 0;
			recordFormat = format;
		}

		/// <summary>
		/// Sets whether receipts are requested.
		/// </summary>
		/// <param name="value">whether receipts are requested</param>
		public  void  SetReceiptRequested(bool value)
		{
			this.localReceipt.N(value);
			remoteReceipt.N(value);
		}

		/// <summary>
		/// Return the path of the downloaded file.
		/// </summary>
		public  string GetReceivePath()
		{
			if (receivePath.Length == 0)
				return "";
			else
				return receivePath[0];
		}

		/// <summary>
		/// Return the remote file name.
		/// </summary>
		public  string GetRemoteFileName()
		{
			return remoteFileName;
		}

		/// <summary>
		/// Sets the remote file name.
		/// </summary>
		/// <param name="value">The new value.</param>
		public  void  SetRemoteFileName(string value)
		{
			remoteFileName = value;
		}
		
		/// <summary>
		/// Return the NERP code from the received NERP record.
		/// </summary>
		public  int GetAckCode()
		{
			return this.localReceipt.k();
		}

		/// <summary>
		/// Sets the NERP code to send in the NERP record.
		/// </summary>
		/// <param name="code">The new value.</param>
		public  void  SetAckCode(int code)
		{
			if (this.localReceipt != null) this.localReceipt.o(code);
		}

		/// <summary>
		/// Return the NERP text from the received NERP record.
		/// </summary>
		public  string GetAckText()
		{
			return this.localReceipt.c();
		}

		/// <summary>
		/// Sets the NERP text to send in the NERP record.
		/// </summary>
		/// <param name="text">The new value.</param>
		public  void  SetAckText(string text)
		{
			if (this.localReceipt != null) this.localReceipt.W(text);
		}

		/// <summary>
		/// Reset the sending state.
		/// </summary>
		public override void ResetSendingState()
		{
			sendFileName = virtualFileName = "";
			fileTimestamp = null;
			sendingFileDateTime = "";
		}

		/// <summary>
		/// Interrupts the running transaction.
		/// </summary>
		internal override void RaiseInterrupt()
		{
			DispatchEvent(6);
		}

		protected internal override string ReadWriteSetting(SettingReader setting)
		{
			if (setting.a("SFIDFormat"))
			{
				if (setting.P())
				{
					switch (recordFormat)
					{
						case 0: return "U";
						case 1: return "T";
						case 2: return "F";
						case 3: return "V";
					}
				}
				string format = setting.x();
				if (format.Equals("U")) this.SetRecordFormat(0);
				else if (format.Equals("T")) this.SetRecordFormat(1);
				else if (format.Equals("V")) this.SetRecordFormat(3);
				else if (format.Equals("F")) this.SetRecordFormat(2);
			}
			else if (setting.a("RestartSupported"))
			{
				if (setting.P())
				{
					return localAttributes.u();
				}
				else
				{
					localAttributes.D(setting.x());
				}
			}
			else if (setting.a("RestartPosition"))
			{
				if (setting.P())
				{
					return restartPosition + "";
				}
				else
				{
					restartPosition = setting.E();
				}
			}
			else if (setting.a("MaxRecordSize"))
			{
				if (setting.P())
				{
					return maxRecordSize + "";
				}
				else
				{
					maxRecordSize = setting.E();
				}
			}
			else if (setting.a("RecordCount"))
			{
				if (setting.P())
				{
					return recordCount + "";
				}
				else
				{
					recordCount = setting.E();
				}
			}
			else if (setting.a("CreditCount"))
			{
				if (setting.P())
				{
					return GetCreditCount() + "";
				}
				else
				{
					this.SetCreditCount(setting.E());
				}
			}
			else if (setting.a("FileDescription"))
			{
				if (setting.P())
				{
					return fileDescription;
				}
				else
				{
					fileDescription = setting.H();
				}
			}
			else if (setting.a("TempPath"))
			{
				if (setting.P())
				{
					return tempPath;
				}
				else
				{
					tempPath = setting.H();
				}
			}
			else if (setting.a("EncodeFile"))
			{
				if (!setting.P())
				{
					string fileName = setting.H();
					DataStream input = null;
					try
					{
						input = new FileReaderStream(fileName);
						d_OutputFiles(input, fileName, true);
					}
					catch (Exception ex)
					{
						throw new CryptoException(679, "Error encoding file: " + CryptoException.H(ex));
					}
					finally
					{
						if (input != null)
						{
							try
							{
								input.An();
							}
							catch (System.Exception)
							{
							}
							input = null;
						}
					}
					return processedFileName;
				}
			}
			else if (setting.a("DecodeFile"))
			{
				if (!setting.P())
				{
					string fileName = setting.H();
					return d_InputFiles(fileName, fileName);
				}
			}
			else if (setting.a("ConnectionType"))
			{
				if (setting.P())
				{
					return localAttributes.S() + "";
				}
				else
				{
					localAttributes.t(setting.E());
				}
			}
			else if (setting.a("SendingFileDateTime"))
			{
				if (setting.P())
				{
					return sendingFileDateTime;
				}
				else
				{
					sendingFileDateTime = setting.x();
				}
			}
			else if (setting.a("ReceivedFileDateTime") && setting.P())
			{
				return receiveHeader.D() + receiveHeader.t();
			}
			else
				return base.ReadWriteSetting(setting);

			return "";
		}

		/// <summary>
		/// Executes an OFTP transaction.
		/// </summary>
		/// <param name="transaction">The transaction identifier.</param>
		public  void  DispatchEvent(int transaction)
		{
			ExecuteTransaction(transaction);
		}

		/// <summary>
		/// Executes an OFTP transaction.
		/// </summary>
		/// <param name="transaction">The transaction identifier.</param>
		private  void  ExecuteTransaction(int transaction)
		{
			int previousTransaction = currentTransaction;

			lock (gwt)
			{
				if (transaction == 0)
				{
					// A zero ends the running transaction.
					this.RaiseInterrupt();
					return;
				}

				this.vp();

				if (!this.sQ())
				{
					return;
				}

				currentTransaction = transaction;

				try
				{
					switch (transaction)
					{
						case 5:
							// Send Start Session Ready Message
							SendCommand(22);

							break;

						case 2:
							// Send Start File
							this.BuildStartFileHeader();

							SendCommand(72);

							// The remote computer should reply.
							switch (packet[4])
							{
								case (byte)50:
									// Received Start File Positive Answer
									HandleStartFileAccepted();

									SendFile();

									break;

								case (byte)51:
									// Start File Negative Answer
									HandleStartFileRejected();

									DispatchEvent(2);
									break;

								default:
									// Unexpected packet.
									HandleCommand();
									break;

							}

							break;

						case 3:
							if (isSpeaker)
							{
								// Send Change Direction.
								SendCommand(82);
							}

							if (!(this.sQ() && packet[4] != (byte)82))
							{
								transferActive = false;
							}

							break;

						case 4:
							while (!isSpeaker)
							{
								vO();
							}

							if (this.localReceipt.k() != 0)
							{
								// Send a NERP.
								SendCommand(78);
							}
							else
							{
								SendCommand(69);
							}

							if (server != null && server.IsFireEndResponseOnSend())
								RaiseFileTransfer(this.localReceipt.r(), this.localReceipt.D(server.GetVirtualFileDateFormat()), this.localReceipt.H(),
								this.localReceipt.o(), this.localReceipt.a(), this.localReceipt.k(), this.localReceipt.c(),
								new string[] {this.localReceipt.V()}, this.localReceipt.x(), 1);
							break;

						case 6:
							// Close connection.

							if (receiving)
							{
								SendEndSessionError(99, "Server interrupt.");
								receiving = false;
							}
							else if (transferEnabled)
							{
								transferEnabled = false;
							}
							break;

						case 7:	//server interrupt
							transferEnabled = true;

							this.BuildStartFileHeader();

							SendCommand(72);

							try
							{
								while (!IsTransferComplete())
								{
									vO();
								}

								if (!transferEnabled)
								{
									throw new CryptoException(671, "Unspecified OFTP protocol error. (Server interrupt.)");
								}
							}
							finally	// Reset the flag even if an exception occurred.
							{
								transferEnabled = false;
							}
							break;

						case 8:	//listen
							if (isSpeaker)
							{
								// Send End Session
								SendCommand(70);
								if (server != null && server.IsDisconnectAfterEndSession())
									this.CloseConnection();
							}
							else
							{
								// Send Change Direction
								SendCommand(82);
							}

							break;
					}
				}
				catch (CryptoException ex)
				{
					Ky(ex);
				}

				try
				{
					if (gwp != null)
					{
						if (gwp.H() == 201)
						{
							// The remote system closed the connection, raise this as an exception (if desired).
							try
							{
								this.W(false, true);
							}
							catch (CryptoException)
							{
							}
						}
						((ConfigBase)this).P();
					}
				}
				finally
				{
					currentTransaction = previousTransaction;
					this.vX();
				}
			}
		}

		/// <summary>
		/// Handles a command we've received from the remote. This is the heart of
		/// the protocol. Each event from our perspective is acted upon depending
		/// on what's executing as well as what's been received just now.
		/// </summary>
		private  void  HandleCommand()
		{
			int command = packet[4];
			
			switch (command)
			{
				case 88: //'X'
					HandleStartSession();

					// check compatibility in OFTP v2.0
					if (this.protocolVersion == 3 && server.GetSecureAuthentication() != 2) // ignore in "auto" compatibility
					{
						if ((this.IsEncryptionEnabled() ? 1 : 0) != server.GetSecureAuthentication())
						{
							SendEndSessionError(12, "Secure authentication requirements incompatible");
							return;
						}
					}

					// check remote identity
					int[] vint = new int[1]; vint[0] = GetProtocolVersion();
					bool[] vbool = new bool[1]; vbool[0] = true;
					int[] eventid = new int[1];
					string[] _params = new string[1];

					_params[0] = "";
					RaiseFileCheck(remoteId, remotePassword, GetProtocolVersion(), vint, vbool, eventid, _params);

					this.SetProtocolVersion(vint[0]);

					if (vbool[0]) //identity verified
					{
						SendCommand(88);
						break;
					}

					SendEndSessionError(eventid[0], _params[0]);

					break;

				case 72: //'H'
					HandleStartFile();
					break;

				case 50: //'2'
					HandleStartFileAccepted();

					SendFile();
					break;

				case 51: //'3'
					HandleStartFileRejected();
					break;

				case 52: //'4'
					HandleEndFileAccepted();
					break;

				case 53: //'5'
					// End File Negative Answer received.
					transferActive = false;
					if (this.sQ())
					{
						if (isSpeaker)
						{
							// Send End Session
							SendCommand(70);
						}
						this.CloseConnection();
					}
					HandleEndFileRejected();
					break;

				case 65: //'A'
					// Authentication Challenge received.
					HandleAuthenticationChallenge();
					break;

				case 69: //'E'
					// End to End Response received.
					this.HandleEndToEndResponse();

					SendCommand(80);
					break;

				case 74: //'J'
					// Security Change Direction received.
					if (sessionCertificate == null)
						throw new CryptoException(671, "Authentication failed: session authentication certificate is not set.");

					byte[] sbs = new byte[20];
					CryptoUtil.ks(sbs);
					SmimeMessage sc = new SmimeMessage(new SmimeCallbacks(this), new object());
					sc.rb(false);
					sc.Ls("IncludeHeaders=false");
					sc.Ls("IncludeInternalHeaders=false");
					sc.rg(sbs);
					sc.yg().Add(sessionCertificate);
					switch (encryptionAlgorithm)
					{
						case 0:
							sc.g("3DES");
							break;
						case 1:
							sc.g("AESCBC256");
							break;
					}
					sc.H();
					byte[] vbytes = sc.gm();
					OftpPacket vpack2 = new OftpPacket(true);
					vpack2.M("A");
					vpack2.c((vbytes.Length >> 8) & 0xff);
					vpack2.c(vbytes.Length & 0xff);
					vpack2.g(vbytes);
					SendPacket(vpack2);
   
					challenge = sbs;
					break;

				case 78: //'N'
					// Negative End Response received.
					HandleNegativeEndResponse();

					SendCommand(80);
					break;

				case 82: //'R'
					// Change Direction received
					if (fileReceived)
					{
						if (changeDirection)
						{
							this.localReceipt.r(receiveHeader);
							DispatchEvent(4);
						}

						fileReceived = false;
					}
					break;

				case 80: //'P'
					// Ready To Receive received.
					if (isSpeaker && restartAllowed)
					{
						SendCommand(82);
					}

					readyToReceive = true;
					break;

				case 70: // 'F'
					// End Session received.
					transferActive = false;
					this.CloseConnection();
					this.HandleEndSession();
					break;

				case 84: //'T'
					// End File received.
					FinishReceivedFile();

					SendCommand(52);
					break;

				case 68: //'D'
					// Data packet received.
					HandleDataPacket();
					break;

				case 83: //'S'
					// Authentication Response received.
					if (!MemoryBuffer.hh(StringUtil.P(packet, 5, 20), challenge))
					{
						throw new CryptoException(671, "Authentication failed: Incorrect response data, possible incorrect session authentication certificate.");
					}
					else
					{
						SendCommand(74);
					}
					break;

				default:
					// do nothing
					break;
			}
		}

		/// <summary>
		/// Deals with change of control, returns control to caller if the transfer is complete.
		/// </summary>
		private void ToggleSpeaker()
		{
			isSpeaker = !isSpeaker;

			if (protocolState == 7)	protocolState = 2;
			if ((protocolState == 6 && !changeDirection) || (protocolState == 9)) protocolState = 2;

			if (IsTransferComplete())
			{
				this.NotifyTurnReady();
			}
		}

		/// <summary>
		/// Returns true if outgoing files are to be compressed.
		/// </summary>
		private bool ShouldCompress()
		{
			return (compressFiles) && !(this.protocolVersion < 3);
		}

		/// <summary>
		/// Returns true if worker is to process receipts (delivery notifications).
		/// </summary>
		private bool ShouldProcessReceipts()
		{
			return (receiptRequested) && !(this.protocolVersion < 3);
		}

		/// <summary>
		/// Returns true if outgoing files are to be signed.
		/// </summary>
		private bool ShouldSign()
		{
			return (securityLevel == 2 || securityLevel == 3) && !(this.protocolVersion < 3);
		}

		/// <summary>
		/// Returns true if outgoing files are to be encrypted.
		/// </summary>
		private bool ShouldEncrypt()
		{
			return ((securityLevel == 1 || securityLevel == 3) && (!((this.protocolVersion) < 3)));
		}

		/// <summary>
		/// Returns true if outgoing files are to be encrypted or signed.
		/// </summary>
		private bool ShouldEncode()
		{
			return ((securityLevel != 0) && (!((this.protocolVersion) < 3)));
		}

		/// <summary>
		/// Checks if we're in routing passthru mode.
		/// </summary>
		private bool IsPassthroughMode()
		{
			return server != null && server.IsAllowRouting() && !(this.GetLocalId().Equals(GetPeerId()));
		}

		/// <summary>
		/// Checks if the simplified transfer events are used.
		/// </summary>
		private bool UseSimplifiedTransferEvents()
		{
			return (server != null && server.IsSimplifyTransferEvent());
		}


		/// <summary>
		/// Gets the size in kilobytes of the data to send.
		/// </summary>
		private int GetSendFileSizeKb()
		{
			int size;

			if (uploadStream != null)
			{
				try
				{
					size = uploadStream.vz() / 1024;
				}
				catch (Exception ex)
				{
					this.bs(688, "Failed to get the size of upload stream.(" + CryptoException.H(ex) + ")");
					size = 0;
				}
			}
			else
			{
				try
				{
					size = (int) (new FileInfoPath(sendFileName).k() / 1024L);
				}
				catch (Exception ex)
				{
					this.bs(688, "Failed to get the size of sending file.(" + CryptoException.H(ex) + ")");
					size = 0;
				}
			}
			return size;
		}

		/// <summary>
		/// Builds the Start File header.
		/// </summary>

		private void  BuildStartFileHeader()
		{
			sendHeader.c();
			sendHeader.q(virtualFileName);
			sendHeader.E(fileTimestamp, this.protocolVersion);
			sendHeader.B(peerId);
			sendHeader.W(userData);
			
			// The record format is zero when the file is encoded or compressed.
			sendHeader.k((ShouldEncode() || ShouldCompress()) ? 0 : recordFormat);
			
			sendHeader.r(OftpMessages.GetBufferSize(recordFormat, ShouldCompress() || ShouldEncode(), maxRecordSize));
			
			// Send file date/time only if we know the value
			if (sendingFileDateTime.Length > 0)
			{
				sendHeader.D(sendingFileDateTime, this.protocolVersion);
			}

			if (this.protocolVersion != 3)
			{
				// File size in kilobytes.
				sendHeader.j(GetSendFileSizeKb() + 1);

				// Restart position
				sendHeader.i(restartPosition);
				
			}
			else
			{
				// File size in kilobytes.
				sendHeader.j(GetSendFileSizeKb() + 1);
				
				// Restart position
				sendHeader.F(GetSendFileSizeKb() + 1);
				sendHeader.i(restartPosition);
				
				// set secure options
				sendHeader.x(securityLevel);
				if (ShouldEncode() || ShouldProcessReceipts())
				{
					switch (encryptionAlgorithm)
					{
						case 0:
							// tripleDES_CBC
							if (receiptHashAlgorithm == 0)
								sendHeader.P(1);
							else if (receiptHashAlgorithm == 1)
							{
								sendHeader.P(3);
							}
							else if (receiptHashAlgorithm == 2)
							{
								sendHeader.P(5);
							}
							else throw new CryptoException(682, "Invalid receipt hash algorithm.");
							break;
						case 1:
							// AES_CBC_256
							if (receiptHashAlgorithm == 0)
								sendHeader.P(2);
							else if (receiptHashAlgorithm == 1)
							{
								sendHeader.P(4);
							}
							else if (receiptHashAlgorithm == 2)
							{
								sendHeader.P(6);
							}
							else throw new CryptoException(682, "Invalid receipt hash algorithm.");
							break;
					}
				}
				else sendHeader.P(0);
				
				// This is the file compression flag.
				sendHeader.a(ShouldCompress() ? 1 : 0);

				// This is the end-to-end security flag.
				if (!ShouldEncode() && !ShouldCompress())
				{
					sendHeader.D(0);
				}
				else
				{
					sendHeader.D(1);
				}

				// This is the return receipt option
				sendHeader.N(ShouldProcessReceipts() ? "Y" : "N");

				// This is the file description
				sendHeader.l(fileDescription);

			}

		}


		/// <summary>
		/// Finalizes the packet and sends it to the remote.
		/// </summary>
		/// <param name="outgoing">The packet to send.</param>
		private void SendPacket(OftpPacket outgoing)
		{
			// Add the length of the packet to the front of the buffer.
			outgoing.c();
			yh(outgoing.S(), 1);
			TrackPacket(1, outgoing.S());
		}


		/// <summary>
		/// If routing passthru mode is not enabled, we need to encode the input stream according to the user specified options.
		/// </summary>
		/// <param name="input">The temporary file stream.</param>
		/// <returns>The encoded file stream.</returns>
		private DataStream EncodeOutgoing(DataStream input)
		{
			// Handle signing, encryption, and compression of the outgoing file.
			if (IsPassthroughMode()) return input;
			else return d_OutputFiles(input, "", false);
		}

		/// <summary>
		/// Handles signing, encryption, and compression of the outgoing file.
		/// </summary>
		/// <param name="input">The temporary file stream.</param>
		private DataStream d_OutputFiles(DataStream input, string fileName, bool keepResult)
		{
			//
			// Begin the signing, encoding, and compression procedure of
			// the current file.
			//
			string param_temdir = "";
			string obj = "";

			if (ShouldEncode() || ShouldCompress())
				param_temdir = OftpMessages.CreateTempFile(tempPath, fileName, gwt);

			if (ShouldSign())
			{
				#region Signature
				if (GetPartyInfo(3) == null)
					throw new CryptoException(686, "No certificate was specified.");

				FileByteSink signedSink = new FileByteSink(param_temdir + ".signed");

				SmimeMessage message = new SmimeMessage(new SmimeCallbacks(this), new object());
				message.rd(GetHashAlgorithmName(fileHashAlgorithm));

				message.rb(false);
				message.Ls("IncludeHeaders=false");
				message.Ls("IncludeInternalHeaders=false");
				message.t(false);
				message.i(GetPartyInfo(3));

				message.r(input);
				message.M(signedSink);
				message.g();

				input.An();
				signedSink.An();

				if (obj.Length > 0)
					new FileInfoPath(obj).N();
				obj = param_temdir + ".signed";

				input = new FileReaderStream(obj);
				#endregion
			}

			if (ShouldCompress())
			{
				#region Data Compression
				DataStream compressedSink = new FileByteSink(param_temdir + ".compressed");

				input = new CompressionStream(input, "", null);
				int calls = 0;
				byte[] buffer = new byte[65536];
				while ((calls = input.mT(buffer, 0, buffer.Length)) > 0)
				{
					compressedSink.ms(buffer, 0, calls);
				}

				input.An();
				compressedSink.An();

				if (obj.Length > 0)
					new FileInfoPath(obj).N();
				obj = param_temdir + ".compressed";

				input = new FileReaderStream(obj);
				#endregion
			}

			if (ShouldEncrypt())
			{
				#region Data Encryption
				if (encryptionCertificate == null && partnerEncryptionCertificate == null)
					throw new CryptoException(685, "No certificate was specified.");

				DataStream encryptedSink = new FileByteSink(param_temdir + ".encrypted");

				SmimeMessage message = new SmimeMessage(new SmimeCallbacks(this), new object());
				message.rb(false);
				message.Ls("IncludeHeaders=false");
				message.Ls("IncludeInternalHeaders=false");
				message.r(input);
				message.M(encryptedSink);
				if (encryptionCertificate != null) message.yg().Add(encryptionCertificate);
				if (partnerEncryptionCertificate != null) message.yg().Add(partnerEncryptionCertificate);
				switch (encryptionAlgorithm)
				{
					case 0:
						message.g("3DES");
						break;
					case 1:
						message.g("AESCBC256");
						break;
				}
				message.H();

				input.An();
				encryptedSink.An();

				if (obj.Length > 0)
					new FileInfoPath(obj).N();
				obj = param_temdir + ".encrypted";
				input = new FileReaderStream(obj);
				#endregion
			}


			if (keepResult)
			{
				input.An();

				FileInfoPath resultFile = new FileInfoPath(obj);
				string processedPath = System.IO.Path.Combine(resultFile.E(), fileName + ".processed");
				ArrayHelper.t(obj, processedPath);

				processedFileName = new FileInfoPath(processedPath).ED();
				input = null;
			}
			else
			{
				encodedFilePath = obj;
			}

			//
			// End the signing, encoding, and compression procedure.
			//
			return input;
		}
		/// <summary>
		/// Sends the file data in OFTP data packets.
		/// </summary>
		private  void  SendFile()
		{
			bytesSent = 0;
			// Reset total bytes sent counter.
			string timestamp = this.GetFileTimestampText();

			RaiseFileStatus(1, new string[] { sendFileName }, virtualFileName, timestamp, sendHeader.k(), sendHeader.N());

			DataStream source = uploadStream;

			try
			{
				if (source == null && uploadData != null)
				{
					// Send data from byte[].
					source = new ByteArraySource(uploadData);
				}
				else if (source == null && uploadData == null)
				{
					// Send data from file.
					source = new FileReaderStream(sendFileName);
				}

				// Handle PKCS#7 encoding and data transfer receipts.
				if (ShouldProcessReceipts() && !IsPassthroughMode()) sendHeader.Eq();	// reset S/MIME encoder to compute new message digest value.

				encodedFilePath = "";
				source = EncodeOutgoing(source);

				string progressFile = encodedFilePath.Length > 0 ? encodedFilePath : sendFileName;

				int creditIndex = 1;
				int bytesRead = 0;
				bytesSent = recordCount = 0;
				int recordSize = OftpMessages.GetBufferSize(recordFormat, ShouldCompress() || ShouldEncode(), maxRecordSize);
				byte[] buffer = recordSize > 0 ? new byte[recordSize] : new byte[4096];

				source = new DecompressionStream(source);

				// Build the packets to send from the file data.
				OftpPacket dataPacket = new OftpPacket(true);
				dataPacket.M("D");
				while ((bytesRead = source.Tf(buffer)) >= 0)
				{
					int offset = 0;
					int maxPacket = localAttributes.o();
					bytesSent += bytesRead;
					while (offset < bytesRead)
					{
						if (!transferEnabled)
						{
							//abort
							SendCommand(84);
							return;
						}

						int chunk = Math.Min(63, bytesRead - offset);
						chunk = Math.Min(chunk, maxPacket - (dataPacket.g() + 1));

						// is last subrecord in the current record? This affects the
						// "end of record" flag.
						bool lastInRecord = (recordSize == 0 || (offset + chunk) >= bytesRead);

						// If the record is NOT zero size buffered record and is the last
						// data packet for it, increment the record count by one
						if (recordSize != 0 && lastInRecord)
							recordCount++;

						// if record is 0 size buffered, indicate straight stream transfer.
						if (recordSize == 0)
							lastInRecord = ((offset + chunk) >= bytesRead && !(((DecompressionStream) source).N()));

						// The new subrecord starts with a byte that tells us the length and whether or not
						// this is the last subrecord of the record.
						dataPacket.P(BuildSubrecordHeader(lastInRecord, false, chunk));
						if (ShouldProcessReceipts() && !IsPassthroughMode()) sendHeader.eq(StringUtil.P(buffer, offset, chunk)); // update message digest.
						dataPacket.V(buffer, offset, chunk);
						offset = offset + chunk;

						if (dataPacket.g() >= maxPacket)
						{
							lock (gwt)
							{
								SendPacket(dataPacket);
							}
							int remaining = bytesRead - offset;

							RaiseProgress(1, progressFile, virtualFileName, timestamp, sendHeader.k(), sendHeader.N(), bytesSent - remaining, ConfigBase.Q);

							if (creditIndex == GetCreditCount())
								creditIndex = 1;
							else
								creditIndex++;
							dataPacket = new OftpPacket(true);
							dataPacket.M("D");
						}
					}
				}

				if (dataPacket.g() > 1)
				{
					SendPacket(dataPacket);
					RaiseProgress(1, progressFile, virtualFileName, timestamp, sendHeader.k(), sendHeader.N(), bytesSent, ConfigBase.Q);

					if (creditIndex == GetCreditCount())
						creditIndex = 1;
					else
						creditIndex++;
				}
			}
			catch (System.Exception ex)
			{
				throw new CryptoException(679, "Error sending files specified: " + CryptoException.H(ex));
			}
			finally
			{
				if (source != null && (uploadStream == null || encodedFilePath.Length > 0 || server.sh()))
				{
					try
					{
						source.An();
						if (((ConfigBase)this).q(encodedFilePath) > 0)
							new FileInfoPath(encodedFilePath).N();
					}
					catch (IOException)
					{
					}
					source = null;
				}
				if (ShouldProcessReceipts() && !IsPassthroughMode()) sendHeader.EA();
			}

			RaiseFileDetails(1, sendFileName, virtualFileName, timestamp, sendHeader.k(), sendHeader.N(), 0, "", bytesSent, sendHeader.Z(), new bool[] { true });

			SendCommand(84);
		}

		/// <summary>
		/// Creates the subrecord header byte.
		/// </summary>
		/// <param name="lastInRecord">Whether or not this is the last subrecord of the record.</param>
		/// <param name="compressed">Whether or not the compression flag is set.</param>
		/// <param name="length">The length of the subrecord.</param>
		private  byte BuildSubrecordHeader(bool lastInRecord, bool compressed, int length)
		{
			return (byte)(0 + (lastInRecord ? 128 : 0) + (compressed ? 64 : 0) + (length & 0x3f));
		}

		/// <summary>
		/// Creates an End Session packet with an error and sends it off.
		/// </summary>
		/// <param name="code"> The error number.</param>
		/// <param name="text">The optional text to send.</param>
		private  void  SendEndSessionError(int code, string text)
		{
			OftpPacket outgoing = new OftpPacket(true);

			negativeAnswer.c(code);
			negativeAnswer.E(text);
			negativeAnswer.D(outgoing, this.protocolVersion);

			SendPacket(outgoing);
			negativeAnswer.k();
		}

		/// <summary>
		/// Actually create the packets for the different OFTP commands.
		/// </summary>
		/// <param name="command">The command to send.</param>
		private  void  SendCommand(int command)
		{
			if (command == 78 && this.protocolVersion < 2)
			{
				throw new CryptoException(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			}

			OftpPacket outgoing = new OftpPacket(true);
			try
			{
				switch (command)
				{
					case 22:
						// Start Session Ready Message.
						outgoing.M("IODETTE FTP READY ");
						outgoing.g(ConfigBase.n);
						outgoing.c();
						break;

					case 88:
						// Start Session (X)
						localAttributes.Z(outgoing);

						break;

					case 72:
						// Start File (H)
						sendHeader.t(outgoing, this.protocolVersion);

						break;

					case 82:
						// Change Direction
						outgoing.M("R"); // Type indicator.	

						break;

					case 67:
						// Set Credit (C)
						outgoing.M("C"); // Type indicator.
						outgoing.M("", 2, "Reserved"); // Reserved.

						break;

					case 50:
						// Start File Positive Answer (2)
						if (this.protocolVersion == 3)
						{
							outgoing.M("2"); // Type indicator.
							outgoing.W(0, 17, ""); // Answer count.
						}
						else
						{
							outgoing.M("2"); // Type indicator.
							outgoing.W(0, 9, ""); // Answer count.
						}

						break;

					case 51:
						// Start File Negative Answer
						outgoing.M("3"); // Type indicator.
						outgoing.M(answerReasonCode); // Answer reason code
						outgoing.M(fileAccepted ? "Y" : "N"); // Retry indicator.

						if (this.protocolVersion == 3)
						{
							outgoing.W(answerReasonText.Length, 3, "Answer Reason Length");
							outgoing.M(answerReasonText);
						}
						break;

					case 53:
						// End File Negative Answer.
						outgoing.M("5");
						outgoing.W(99, 2, ""); // reason code

						break;

					case 52:
						// End File Positive Answer
						outgoing.M("4"); // Type indicator.
						outgoing.M(changeDirection ? "Y" : "N"); // Change direction indicator.

						if (!changeDirection)
						{
							protocolState = 2;
						}
						break;

					case 84:
						// End File
						if (this.protocolVersion == 3)
						{
							outgoing.M("T"); // Type indicator.
							outgoing.W(recordCount, 17, ""); // Count.
							outgoing.W(bytesSent, 17, "Total Sent"); // Octets Total.
						}
						else
						{
							outgoing.M("T"); // Type indicator.
							outgoing.W(recordCount, 9, ""); // Count.
							outgoing.W(bytesSent, 12, "Total Sent"); // Octets Total.
						}
						break;

					case 80:
						// Ready To Receive.
						outgoing.M("P"); // Type indicator.
						break;

					case 70:
						// End Session
						negativeAnswer.D(outgoing, this.protocolVersion);
						negativeAnswer.k();
						break;

					case 69:
						// End to End Response (E)
						IProgressHandler z2 = (this.ShouldProcessReceipts()) ? GetPartyInfo(4) : null;
						this.localReceipt.c(outgoing, this.protocolVersion, z2, gwt, IsPassthroughMode());

						break;

					case 78:
						// Negative End Response (N)
						IProgressHandler z3 = (this.ShouldProcessReceipts()) ? GetPartyInfo(4) : null;
						this.localReceipt.E(outgoing, this.protocolVersion, z3, gwt, IsPassthroughMode());

						break;

					case 74:
						// Security Change Direction
						outgoing.M("J"); // Type indicator.
						break;
				}
				SendPacket(outgoing);
			}
			catch (System.Exception ex)
			{
				throw new CryptoException(678, "Error building packet to send: " + CryptoException.H(ex));
			}
		}

		/// <summary>
		/// Handles the execution of a "close connection" function.
		/// </summary>
		private  void  CloseConnection()
		{
			// Shut down the connection.
			if(IsLegacyVersion()) xG();
			base.sU();
			return;
		}

		/// <summary>
		/// Handle a received Start Session command.
		/// </summary>
		private  void  HandleStartSession()
		{
			remoteAttributes.q(packet, 4);
			this.SetProtocolVersion(remoteAttributes.W());
			remoteId = remoteAttributes.c();
			remotePassword = remoteAttributes.M();

			// Set the OFTP endpoint.
			localAttributes.q(remoteAttributes.o());
			localAttributes.D(remoteAttributes.u());
			if (remoteAttributes.Y() > 999)
			{
				throw new CryptoException(671,
					"OFTP protocol error.");
			}
			this.SetCreditCount(remoteAttributes.Y());
			if (this.protocolVersion == 3)
				this.SetEncryptionEnabled(remoteAttributes.i());
		}

		/// <summary>
		/// Handle a received Authentication Challenge record.
		/// </summary>
		private  void  HandleAuthenticationChallenge()
		{
			// challenge length
			int length = OftpPacket.H(packet[5], packet[6]);

			// challenge data
			byte[] encrypted = StringUtil.P(packet, 7, length);

			// ------------------------------------------------------------
			// Handle PKCS#7 decoding of the Authentication Challenge.
			// ------------------------------------------------------------
			SmimeMessage message = new SmimeMessage(new SmimeCallbacks(this), new object());

			OftpPacket response;

			try
			{
				message.rg(encrypted);

				// The remote's public key.
				message.i(GetPartyInfo(1));

				// Your private key allows for local decryption.
				message.S(GetPartyInfo(10));


				// Ignore internal header re-check
				message.Ls("parseInternalHeaders=false");
				message.S();

			}
			catch (System.Exception ex)
			{
				string error = "Authentication failed: " + CryptoException.H(ex);
				SendEndSessionError(12, error);
				this.bs(671, error);
				return;
			}

			response = new OftpPacket(true);
			response.M("S");
			response.g(message.gm());
			SendPacket(response);

		}


		/// <summary>
		/// Handle a received Start File command.
		/// </summary>
		private  void  HandleStartFile()
		{
			receiving = true;
			fileReceived = false;
			receiveHeader.W(packet, 4, this.protocolVersion);

			userData = receiveHeader.N();
			peerId = receiveHeader.k();
			recordFormat = receiveHeader.Ec();
			// There is no count with these record formats, we have to get the
			// count when we open the file.
			if (recordFormat == 2 || recordFormat == 3)
				recordCount = 0;
			maxRecordSize = receiveHeader.EE();
			if (this.protocolVersion == 3)
			{
				restartPosition = receiveHeader.EJ();
				securityLevel = receiveHeader.EU();
				compressFiles = (receiveHeader.EG() == 1);
				receiptRequested = StringUtil.hm(receiveHeader.o(), "Y");
				fileDescription = receiveHeader.F();
			}
			else
			{
				restartPosition = receiveHeader.EJ();
			}
			//Define the output path based on the file handling flag.

			receivePath[0] = (this.downloadDirectory.Length > 0) ?
				(System.IO.Path.Combine(this.downloadDirectory, receiveHeader.Z(remoteFileName))) : ("");

			if (receivePath[0].Length > 0 && !IsWithinDirectory(this.downloadDirectory, receivePath[0]))
			{
				// The file name would place the file outside the download directory.
				receivePath[0] = "";
				answerReasonCode = OftpMessages.FormatReasonCode(3);
				answerReasonText = OftpMessages.ResolveFileReason(answerReasonCode);
				SendCommand(51);
				return;
			}

			bool[] accepted = new bool[1]; accepted[0] = true;
			bool[] overwriteFlag = new bool[1]; overwriteFlag[0] = this.overwrite;
			int[] reasonCode = new int[1];
			string[] reasonText = new string[1]; reasonText[0] = "";
			RaiseFileStarted(receiveHeader.E(), receiveHeader.Y(server.GetVirtualFileDateFormat()), receiveHeader.k(), receiveHeader.N(), accepted, receivePath, overwriteFlag, reasonCode, reasonText);

			// Handle PKCS#7 decoding of the Start File record.
			if (ShouldProcessReceipts() && !IsPassthroughMode()) receiveHeader.Eq();	// reset S/MIME decoder to compute new message digest value.

			this.overwrite = overwriteFlag[0];
			answerReasonCode = "";
			if (!accepted[0])
			{
				// File refused
				answerReasonCode = OftpMessages.FormatReasonCode(reasonCode[0]);
				answerReasonText = reasonText[0];
				if (answerReasonText == null || answerReasonText.Length == 0)
					answerReasonText = OftpMessages.ResolveFileReason(answerReasonCode);
			}
			else if (receiveStream != null)
				// the data goes to the receive stream, not to a file
				receivePath[0] = "";
			else if (!this.overwrite && new FileInfoPath(receivePath[0]).q())
			{
				// Overwrite is false and the output file specified exists.
				answerReasonCode = 13 + "";
				answerReasonText = "File exists and overwrite is set to false.";
			}

			if (answerReasonCode.Length > 0)
			{
				SendCommand(51);
			}
			else
			{
				RaiseFileStatus(0, receivePath, receiveHeader.E(), receiveHeader.Y(server.GetVirtualFileDateFormat()), receiveHeader.k(), receiveHeader.N());
				creditCounter = 0;
				SendCommand(50);
			}
		}

		/// <summary>
		/// Returns whether a path lies inside the given directory.
		/// </summary>
		private static bool IsWithinDirectory(string directory, string path)
		{
			try
			{
				string root = System.IO.Path.GetFullPath(directory);
				if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
					root += System.IO.Path.DirectorySeparatorChar;
				string full = System.IO.Path.GetFullPath(path);
				return full.StartsWith(root, StringComparison.Ordinal);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Handle a received Start File Positive Answer.
		/// </summary>
		private  void  HandleStartFileAccepted()
		{
			// The answer data is read but not used.
			StringUtil.x(packet, 5, packet.Length - 5);
		}

		/// <summary>
		/// Handle a received Start File Negative Answer.
		/// </summary>
		private  void  HandleStartFileRejected()
		{
			int code = Int32.Parse(StringUtil.x(packet, 5, 2));

			if (StringUtil.hm(StringUtil.x(packet, 7, 1), "y"))
				fileRefused = true;

			if (this.protocolVersion == 3)
			{
				int length = Int32.Parse(StringUtil.x(packet, 8, 3));
				if (length > 0)
				{
					string reason = length > 0 ? StringUtil.x(packet, 11, length) : "";
					throw new CryptoException(671, code + ": " + reason);
				}
			}
			string message;
			message = OftpMessages.GetFileErrorText(code);
			if (code == 13)
				// action if file exists
				message = "File exists and overwrite is set to false.";
			throw new CryptoException(671, message);
		}

		/// <summary>
		/// Handle a received End File Positive Answer.
		/// </summary>
		private  void  HandleEndFileAccepted()
		{
			string changeFlag = StringUtil.x(packet, 5, 1); // change direction indicator
			bool sendChangeDirection = server != null && server.IsSendCdAfterEfpa();

			if (changeFlag.Equals("Y") | sendChangeDirection)
			{
				// Send Change Direction.
				SendCommand(82);
				return;
			}
			else
			{
				protocolState = 2;
			}
		}

		/// <summary>
		/// Handle a received End to End Response.
		/// </summary>
		private  void  HandleEndToEndResponse()
		{
			remoteReceipt.W(packet, 4, this.protocolVersion);

			SetPeerId(remoteReceipt.H());
			SetUserData(remoteReceipt.o());
			string[] hashText = new string[1];
			hashText[0] = remoteReceipt.V();

			RaiseFileTransfer(remoteReceipt.r(), remoteReceipt.D(server.GetVirtualFileDateFormat()), remoteReceipt.H(), remoteReceipt.o(), remoteReceipt.a(), remoteReceipt.k(), remoteReceipt.c(), hashText, remoteReceipt.x(), 0);

			byte[] hash = StringUtil.V(hashText[0]);
			byte[] signature = remoteReceipt.i();

			// Confirm ciphered-Digest.
			if (hash.Length != 0 && !IsPassthroughMode())
			{
				if (!MemoryBuffer.hh(hash, remoteReceipt.P()))
				{
					this.bs(682, "Invalid hash.");
				}

				try
				{
					// Confirm packet's security.
					SmimeMessage message = new SmimeMessage(new SmimeCallbacks(this), new object());
					message.rb(false);
					message.rg(signature);
					message.k(receiptCertificate);
					message.Ls("parseInternalHeaders=false");
					message.i();
				}
				catch (System.Exception ex)
				{
					this.bs(683, CryptoException.H(ex));
				}
			}
		}

		/// <summary>
		/// Handle a received Negative End Response.
		/// </summary>
		private  void  HandleNegativeEndResponse()
		{
			remoteReceipt.P(packet, 4, this.protocolVersion);

			SetPeerId(remoteReceipt.H());
			SetUserData(remoteReceipt.o());
			string[] hashText = new string[1];
			hashText[0] = remoteReceipt.V();

			RaiseFileTransfer(remoteReceipt.r(), remoteReceipt.D(server.GetVirtualFileDateFormat()), remoteReceipt.H(), remoteReceipt.o(), remoteReceipt.a(), remoteReceipt.k(), remoteReceipt.c(), hashText, remoteReceipt.x(), 0);

			byte[] hash = StringUtil.V(hashText[0]);
			byte[] signature = remoteReceipt.i();

			// Confirm ciphered-Digest.
			if (hash.Length != 0 && !IsPassthroughMode())
			{
				if (!MemoryBuffer.hh(hash, remoteReceipt.P()))
				{
					this.bs(682, "Invalid hash.");
				}

				try
				{
					// Confirm packet's security.
					SmimeMessage message = new SmimeMessage(new SmimeCallbacks(this), new object());
					message.rb(false);
					message.rg(signature);
					message.k(receiptCertificate);
					message.Ls("parseInternalHeaders=false");
					message.i();
				}
				catch (System.Exception ex)
				{
					this.bs(683, CryptoException.H(ex));
				}
			}

			if (!IsPassthroughMode())
			{
				string reason = OftpMessages.GetReasonText(remoteReceipt.k());
				this.bs(671, reason);
			}
		}

		/// <summary>
		/// Handle a received End Session.
		/// </summary>
		private  void  HandleEndSession()
		{
			int code = Int32.Parse(StringUtil.x(packet, 5, 2));
			string message = "";

			switch (code)
			{
				case 1:
					message += "Command not recognized.";
					break;
				case 2:
					message += "Protocol violation.";
					break;
				case 3:
					message += "Invalid client SSID code.";
					break;
				case 4:
					message += "Invalid client password.";
					break;
				case 5:
					message += "Local site emergency close down.";
					break;
				case 6:
					message += "Command contained invalid data.";
					break;
				case 7:
					message += "Exchange Buffer size error.";
					break;
				case 8:
					message += "Resources not available.";
					break;
				case 9:
					message += "Timeout.";
					break;
				case 10:
					message += "Mode or capabilities incompatible.";
					break;
				case 11:
					message += "Invalid challenge response.";
					break;
				case 12:
					message += "Secure authentication requirements incompatible";
					break;
				case 99:
					message += "Unspecified OFTP protocol error.";
					break;
			}

			if (this.protocolVersion == 3 && packet.Length > 10)
			{
				int length = Int32.Parse(StringUtil.x(packet, 7, 3));
				string reason = StringUtil.x(packet, 10, length);
				if (reason.Length > 0) message += " (" + reason + ")";
			}

			switch (code)
			{
				case 1: this.bs(671, message); break;
				case 2: this.bs(671, message); break;
				case 3: this.bs(675, message); break;
				case 4: this.bs(677, message); break;
				case 5: this.bs(671, message); break;
				case 6: this.bs(671, message); break;
				case 7: this.bs(671, message); break;
				case 8: this.bs(671, message); break;
				case 9: this.bs(201, message); break;
				case 10: this.bs(671, message); break;
				case 11: this.bs(671, message); break;
				case 12: this.bs(671, message); break;
				case 99: this.bs(671, message); break;
			}

			transferActive = false;
		}

		/// <summary>
		/// Handles a received End File Negative Answer.
		/// </summary>
		private  void  HandleEndFileRejected()
		{
			int code = Int32.Parse(StringUtil.x(packet, 5, 2));

			string message = "[EFNA:" + code + "] ";
			message += OftpMessages.GetFileErrorTextExtended(code);

			if (this.protocolVersion == 3 && packet.Length > 10)
			{
				int length = Int32.Parse(StringUtil.x(packet, 7, 3));
				string reason = StringUtil.x(packet, 10, length);
				if (reason.Length > 0) message += " (" + reason + ")";
			}

			this.bs(671, message);

			transferActive = false;
		}

		/// <summary>
		/// Returns the length of a subrecord from its header byte.
		/// </summary>
		/// <param name="data">The subrecord header byte.</param>
		/// <returns>The subrecord length.</returns>
		private static int GetSubrecordLength(byte[] data)
		{
			return (byte)(((short)(data[0] & 0xff)) & 0x3f);
		}



		/// <summary>
		/// Handle received file body data.
		/// </summary>
		private  void  HandleDataPacket()
		{
			if (!receiving)
			{
				// Unexpected data packet received.
				if (!fileReceived) FinishReceivedFile();
				return;
			}

			if (outputStream == null && receiveStream == null && outputStream == null &&
				!overwrite && receivePath[0].Length > 0 && new FileInfoPath(receivePath[0]).q())
				throw new CryptoException(681, "Local file exists and overwrite is set to false.");

			creditCounter++;

			int offset = 5;
			while (offset < packet.Length)
			{
				if (!receiving)
				{
					// Unexpected data packet received.
					if (!fileReceived) FinishReceivedFile();
					return;
				}

				int length = GetSubrecordLength(StringUtil.P(packet, offset, 1));
				offset++;

				// Update message digest properties.
				if (ShouldProcessReceipts() && !IsPassthroughMode()) receiveHeader.eq(StringUtil.P(packet, offset, length));

				// Write the data portion of the subrecord.
				WriteReceivedData(packet, offset, length);

				offset = offset + length;
				if (!ShouldEncode() && !ShouldCompress())
				{
					if (recordFormat == 2 || recordFormat == 3)
						// Each subrecord counts as a record.
						recordCount++;
				}
			}

			if (UseSimplifiedTransferEvents())
			{
				RaiseProgress(0, receivePath[0], receiveHeader.E(), receiveHeader.Y(server.GetVirtualFileDateFormat()), receiveHeader.k(), receiveHeader.N(), bytesReceived, ConfigBase.Q);
			}

			// Determine if it's time to send new credit
			if (creditCounter >= GetCreditCount())
			{
				// Send OFTP Set Credit packet.
				try
				{
					OftpPacket credit = new OftpPacket(true);
					credit.M("C"); // Type indicator.
					credit.M("", 2, "Reserved"); // Reserved.
					SendPacket(credit);
					creditCounter = 0;
				}
				catch (System.Exception ex)
				{
					throw new CryptoException(678, "Error sending packet: " + CryptoException.H(ex));
				}
			}
		}

		/// <summary>
		/// Finishes up all tasks after the file transfer is complete.
		/// </summary>
		private  void  FinishReceivedFile()
		{
			if (ShouldProcessReceipts() && !IsPassthroughMode()) receiveHeader.EA();	// retrieve computed message digest value from processed input stream.

			try
			{
				if (outputStream != null)
				{
					outputStream.An();
					outputStream = null;
				}
				else if (receiveStream != null)
				{
					if (cho)
						receiveStream.An();
					outputStream = null;
				}

				// If the input stream is encrypted, decrypt it.
				// If the input stream is compressed, uncompress it.
				// If the input stream is digitally signed, verify digital signature.
				if (tempReceiveFile.Length > 0)
					d_InputFiles(receivePath[0], tempReceiveFile);
			}
			catch (System.Exception ex)
			{
				this.bs(679, "Error closing file: " + CryptoException.H(ex));
				throw new CryptoException(679, "Error closing file: " + CryptoException.H(ex));
			}

			changeDirection = true;
			bool[] vz = new bool[] { changeDirection };
			RaiseFileDetails(0, receivePath[0], receiveHeader.E(), receiveHeader.Y(server.GetVirtualFileDateFormat()), receiveHeader.k(), receiveHeader.N(), localReceipt.k(), localReceipt.c(), bytesReceived, receiveHeader.Z(), vz);
			changeDirection = vz[0];

			if (receiveHeader.EN() && receiveHeader.k().Equals(localAttributes.c()))
			{
				RaiseFileEvent(receivePath[0], receiveHeader.Ek());
			}

			fileReceived = true;

			transferActive = false;

			ArrayHelper.S(gwt);
		}

		/// <summary>
		/// Should process the input file stream based on the user options.
		/// </summary>
		/// <param name="file">The path of the result file.</param>
		/// <param name="input">The input file.</param>
		private  string d_InputFiles(string file, string input)
		{
			// Begin the decryption, uncompression, and decoding process for
			// the input file stream.
			FileReaderStream reader = null;
			FileByteSink writer = null;

			bool failed = false;
			string decryptedPath = "";
			string verifiedPath = "";
			string decompressedPath = "";

			try
			{
				//--------------------------------
				//
				// Begin decryption
				//
				if (this.ShouldEncrypt())
				{
					try
					{
						decryptedPath = OftpMessages.CreateTempFile(tempPath, file + ".decrypted", gwt);

						SmimeMessage message = new SmimeMessage(new SmimeCallbacks(this), new object());
						message.i(GetPartyInfo(2));
						message.S(GetPartyInfo(10));

						// ignore internal headers
						message.Ls("parseInternalHeaders=false");
						message.rW(input);
						message.rl(decryptedPath);
						message.S();

						new FileInfoPath(input).N();
						input = decryptedPath;
					}
					catch (System.Exception ex)
					{
						this.localReceipt.j(33);
						this.localReceipt.u(OftpMessages.GetReasonText(33));
						this.bs(671, 33 + ":" + OftpMessages.GetReasonText(33) + " (" + CryptoException.H(ex) + ")");
						failed = true;
					}
					finally
					{
						// Don't delete the original.
						if (!input.Equals(decryptedPath)) OftpMessages.DeleteFile(decryptedPath);
					}
				}
				//
				// End decryption
				//
				//--------------------------------
				//
				// Begin uncompression
				//
				if (!failed && this.ShouldCompress())
				{
					try
					{
						decompressedPath = OftpMessages.CreateTempFile(tempPath, file + ".decompressed", gwt);

						reader = new FileReaderStream(input);
						writer = new FileByteSink(decompressedPath);

						EncoderSink decoder = new EncoderSink((IDecryptionListener)null, gwt, writer);
						decoder.Tv(this.ve());
						decoder.ps(false);
						decoder.pe(false);
						decoder.pX(false); // ignore internal headers
						decoder.o("Content-Type: application/pkcs7-mime; smime-type=compressed-data;", reader);
						reader.An();
						reader = null;

						writer.An();
						writer = null;

						new FileInfoPath(input).N();
						input = decompressedPath;
					}
					catch (System.Exception ex)
					{
						this.localReceipt.j(32);
						this.localReceipt.u(OftpMessages.GetReasonText(32));
						this.bs(671, 32 + ":" + OftpMessages.GetReasonText(32) + " (" + CryptoException.H(ex) + ")");
						failed = true;
					}
					finally
					{
						// Release all system resources allocated.
						if (reader != null)
						{
							try
							{
								reader.An();
								reader = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						if (writer != null)
						{
							try
							{
								writer.An();
								writer = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						// Don't delete the original.
						if (!input.Equals(decompressedPath)) OftpMessages.DeleteFile(decompressedPath);
					}
				}
				//
				// End uncompression
				//
				//-------------------------------
				//
				// Begin signature verification
				//
				if (!failed && this.ShouldSign())
				{
					try
					{
						verifiedPath = OftpMessages.CreateTempFile(tempPath, file + ".verified", gwt);

						reader = new FileReaderStream(input);
						writer = new FileByteSink(verifiedPath);

						SmimeMessage message = new SmimeMessage(new SmimeCallbacks(this), new object());
						if (verifyCertificate != null)
							message.D().Add(verifyCertificate);
						if (signerCertificate != null)
							message.D().Add(signerCertificate);
						message.r(reader);
						message.M(writer);
						message.Ls("parseInternalHeaders=false");
						message.i();

						reader.An();
						reader = null;

						writer.An();
						writer = null;

						new FileInfoPath(input).N();
						input = verifiedPath;
					}
					catch (System.Exception ex)
					{
						this.localReceipt.j(31);
						this.localReceipt.u(OftpMessages.GetReasonText(31));
						this.bs(671, 31 + ":" + OftpMessages.GetReasonText(31) + " (" + CryptoException.H(ex) + ")");
						failed = true;
					}
					finally
					{
						// Release all system resources allocated.
						if (reader != null)
						{
							try
							{
								reader.An();
								reader = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						if (writer != null)
						{
							try
							{
								writer.An();
								writer = null;
							}
							catch (System.IO.IOException)
							{
							}
						}
						// Don't delete the original.
						if (!input.Equals(verifiedPath)) OftpMessages.DeleteFile(verifiedPath);
					}
				}
				//
				// End signature verification
				//
				//--------------------------------
				//
				// Begin final file processing
				//
				if (this.ShouldEncode() || ShouldCompress())
				{
					if (failed)
					{
						// Delete inbound data file only.
						if (server.IsDeleteOnError()) new FileInfoPath(input).N();
					}
					else
					{
						// Handle file overwrite option.
						if (overwrite) new FileInfoPath(file).N();

						// Save final result.
						if (!ArrayHelper.t(input, file))
						{
							this.bs(679, "Error processing file: Failed to move the result file from '" +
								input +
								"' to '" +
								file +
								"'.");
							throw new CryptoException(679, "Error processing file: Failed to move the result file from '" +
								input +
								"' to '" +
								file +
								"'.");
						}
					}
				}
				//
				// End final file processing
				//
				//--------------------------------
			}
			catch (System.Exception ex)
			{
				this.bs(679, "Error processing file: " + CryptoException.H(ex));
				throw new CryptoException(679, "Error processing file: " + CryptoException.H(ex));
			}

			return file;
		}

		/// <summary>
		/// Handles the actual writing of the received file body to the local file.
		/// </summary>
		/// <param name="data">The data to write.</param>
		/// <param name="offset">The offset within the array of the data to start with.</param>
		/// <param name="count">The number of bytes in data to write.</param>
		private  void  WriteReceivedData(byte[] data, int offset, int count)
		{
			try
			{
				if (outputStream == null && receiveStream != null)
				{
					EncoderSink sf = new EncoderSink((IDecryptionListener)new SmimeCallbacks(this), gwt, receiveStream);
					sf.Tv(this.ve());
					sf.ps(!IsPassthroughMode() && ShouldEncrypt());
					sf.pf(!IsPassthroughMode() && ShouldCompress());
					sf.pe(!IsPassthroughMode() && ShouldSign());
					sf.pT(GetPartyInfo(2));
					sf.pK(GetPartyInfo(10));
					if (verifyCertificate != null) sf.pO(verifyCertificate);
					if (signerCertificate != null) sf.pO(signerCertificate);
					// ignore internal headers
					sf.pX(false);
					outputStream = new OutputStreamAdapter(sf, cho);
				}
				if (outputStream == null && receivePath[0].Length > 0)
				{
					bytesReceived = 0;
					string sg = receivePath[0];
					// Determine if the input should be decoded.
					if ((ShouldEncode() || ShouldCompress()) && (!IsPassthroughMode()))
					{
						sg = OftpMessages.CreateTempFile(tempPath, sg + ".tmp", gwt);
						tempReceiveFile = sg;
					}
					else tempReceiveFile = "";

					outputStream = new FileByteSink(sg);
				}

				bytesReceived += count;

				string si = (tempReceiveFile.Length > 0) ? tempReceiveFile : receivePath[0];
				if (!(UseSimplifiedTransferEvents()))
				{
					RaiseProgress(0, si, receiveHeader.E(), receiveHeader.Y(server.GetVirtualFileDateFormat()), receiveHeader.k(), receiveHeader.N(), bytesReceived, StringUtil.P(data, offset, count));
				}

				if (outputStream != null)
					outputStream.ms(data, offset, count);


			}
			catch (System.Exception ex)
			{
				this.bs(679, "Error writing data to file: " + CryptoException.H(ex));
				throw new CryptoException(679, "Error writing data to file: " + CryptoException.H(ex));
			}
		}

		/// <summary>
		/// Store incoming data in a buffer, until we have a full OFTP packet received.
		/// </summary>
		/// <param name="data">The newly arrived data.</param>
		/// <param name="prepend">Passed on to the base class.</param>
		public override void  OnDataReceived(byte[] data, bool prepend)
		{
			try
			{
				// Get the 4 header bytes to learn the packet length, then allocate a full buffer to
				// accomodate the header and the data, or if we already have
				// a full buffer, figure out how much is missing, and read that.
				switch (readState)
				{
					// Getting the length of data...
					case 0:
						// Stuff some data into the reading buffer.
						BufferCopier.H(data, 0, header, headerOffset, data.Length);
						headerOffset = headerOffset + data.Length;
						if (headerOffset < header.Length)
						{
							// If we don't have sufficient data, try to read again.
							nx(header.Length - headerOffset);
						}
						else
						{
							// If we do have the header, take a look at it.
							int length = StringUtil.k(header, 1, 3);
							if ((length - headerOffset) == 0)
							{
								// If the size of the data is only the header, we
								// have nothing to process.
								nx(4);
								headerOffset = 0;
							}
							else
							{
								// Otherwise, our packet has more data, and we need
								// to know about that.
								packet = new byte[length];
								BufferCopier.H(header, 0, packet, 0, header.Length);
								nx(length - headerOffset);
								packetOffset = 4;
								readState = 1;
							}
						}

						break;

					// Getting the contents of data...
					case 1:
						BufferCopier.H(data, 0, packet, packetOffset, data.Length);
						packetOffset = packetOffset + data.Length;
						if (packetOffset < packet.Length)
						{
							// If we don't have the rest of the packet, continue reading.
							nx(packet.Length - packetOffset);
						}
						else {
							// If we now have the full packet, process it.
							TrackPacket(0, packet);

							nx(4);
							readState = 0;
							headerOffset = 0;

							// Handle the command we've received.
							HandleCommand();
						}
						break;
				}
			}
			catch (System.Exception ex)
			{
				this.Ky(ex is CryptoException ? (CryptoException)ex : new CryptoException(ex));
				string message = ex.Message;
				try
				{
					SendEndSessionError(99, message);
				}
				catch (System.Exception)
				{
				}
			}

			ArrayHelper.S(gwt);
			base.OnDataReceived(data, prepend);
		}

		/// <summary>
		/// Called after the stream with a received file body has been closed.
		/// </summary>
		/// <param name="code">The close code.</param>
		/// <param name="description">The close description.</param>
		public override void OnStreamClosed(int code, string description)
		{
			try
			{
				// Perform this first. The close call while repackaging can take a while.
				if (outputStream != null)
				{
					outputStream.An();
				}
				else if (receiveStream != null)
				{
					if (cho)
						receiveStream.An();
				}
				outputStream = null;

				if (tempReceiveFile.Length > 0)
					new FileInfoPath(tempReceiveFile).N();
			}
			catch (System.Exception ex)
			{
				if (code == 0)
				{
					this.bs(679, "Error closing file: " + CryptoException.H(ex));
					throw new CryptoException(679, "Error closing file: " + CryptoException.H(ex));
				}
			}
			finally
			{
				base.OnStreamClosed(code, description);
			}
		}

		/// <summary>
		/// Updates the protocol state for a packet and logs it.
		/// </summary>
		/// <param name="direction">Zero when we're receiving, 1 when we're sending.</param>
		/// <param name="data">The OFTP packet to process.</param>
		private  void  TrackPacket(int direction, byte[] data)
		{
			int command = data[4];
			bool incoming = (direction == 0);

			switch (command)
			{
				case 73: // 'I'
					protocolState = 1;
					break;
				case 88: // 'X'
					if (!incoming)
					{
						protocolState = 2;
					}
					break;
				case 72: // 'H'
					protocolState = 3;
					break;
				case 50: // '2'
					protocolState = 4;
					break;
				case 51: // '3'
					protocolState = 9;
					this.bs(687, "File was not accepted by the destination.");
					break;
				case 84: // 'T'
					protocolState = 5;
					break;
				case 52: // '4'
					protocolState = 6;
					break;
				case 53: // '5'
					protocolState = 6;
					this.bs(687, "File was not successfully received by the destination.");
					break;
				case 70: // 'F'
					protocolState = 8;
					break;
				case 69: // 'E'
					protocolState = 7;
					break;
				case 78: // 'N'
					protocolState = 7;
					if (incoming)
					{
						this.bs(687, "The file was not processed successfully by the destination.");
					}
					break;
				case 65: // 'A'
				case 66: // 'B'
				case 67: // 'C'
				case 68: // 'D'
				case 71: // 'G'
				case 74: // 'J'
				case 75: // 'K'
				case 76: // 'L'
				case 77: // 'M'
				case 79: // 'O'
				case 80: // 'P'
				case 81: // 'Q'
				case 82: // 'R'
				case 83: // 'S'
				case 85: // 'U'
				case 86: // 'V'
				case 87: // 'W'
					break;
			}
			if (server.sG() && command == 88) data = OftpSecurity.SB(data);
			if (server != null && server.IsFriendlyLogFormat()) data = OftpSecurity.Sj(data);

			string vstr4 = OftpMessages.GetCommandName(command);
			RaisePacketEvent(direction, data, command, vstr4);
			if (server != null && server.vh() >= 1)
			{
				RaiseTraceMessage(1, (direction == 0 ? "Incoming [" : "Outgoing [") + command + "] " + vstr4, "OFTP");
			}
			if (server != null && server.vh() >= 3)
			{
				string vstr5 = server != null && server.IsFriendlyLogFormat() ? StringUtil.bW(data) : StringUtil.bW(OftpSecurity.Sj(data));
				RaiseTraceMessage(1, vstr5, "OFTP");
			}

			// a Change Direction passes the turn to the other side
			if (command == 82)
			{
				ToggleSpeaker();
			}
		}

		/// <summary>
		/// Sends the Start Session Ready Message when the connection is ready.
		/// </summary>
		public override void  OnConnectionReady()
		{
			nx(4);
			SendCommand(22);
		}

		/// <summary>
		/// Handler for end of session transmissions.
		/// </summary>
		public void NotifyTurnReady()
		{
			server.NotifyAbort(btq);
		}

		/// <summary>
		/// Raises the file check event.
		/// </summary>
		public void  RaiseFileCheck(string id, string password, int version, int[] versionOut, bool[] accepted, int[] reasonCode, string[] reasonText)
		{
			server.NotifyStartFile(btq, id, password, version, versionOut, accepted, reasonCode, reasonText);
		}

		/// <summary>
		/// Raises the file started event.
		/// </summary>
		public void  RaiseFileStarted(string virtualFile, string dateTime, string destination, string originator, bool[] accepted, string[] path, bool[] overwriteFlag, int[] reasonCode, string[] reasonText)
		{
			server.NotifyFileNegotiation(btq, virtualFile, dateTime, destination, originator, accepted, path, overwriteFlag, reasonCode, reasonText);
		}

		/// <summary>
		/// Raises the packet event.
		/// </summary>
		public void  RaisePacketEvent(int direction, byte[] data, int command, string commandName)
		{
			server.NotifyDataExchange(btq, direction, data, command, commandName);
		}

		/// <summary>
		/// Raises the trace message event.
		/// </summary>
		public  override void  RaiseTraceMessage(int level, string message, string source)
		{
			server.NotifyEndFile(btq, level, message, source);
		}

		/// <summary>
		/// Raises the file status event.
		/// </summary>
		public void  RaiseFileStatus(int direction, string[] path, string virtualFile, string dateTime, string destination, string originator)
		{
			server.NotifyStartSessionReady(btq, direction, path, virtualFile, dateTime, destination, originator);
		}

		/// <summary>
		/// Raises the progress event.
		/// </summary>
		public void  RaiseProgress(int direction, string path, string virtualFile, string dateTime, string destination, string originator, long bytes, byte[] data)
		{
			server.NotifyDataReceived(btq, direction, path, virtualFile, dateTime, destination, originator, bytes, data);
		}

		/// <summary>
		/// Raises the file details event.
		/// </summary>
		public void  RaiseFileDetails(int direction, string path, string virtualFile, string dateTime, string destination, string originator, int reasonCode, string reasonText, long bytes, string hash, bool[] changeDirectionFlag)
		{
			server.NotifySessionStart(btq, direction, path, virtualFile, dateTime, destination, originator, reasonCode, reasonText, bytes, hash, changeDirectionFlag);
		}

		/// <summary>
		/// Raises the file transfer event.
		/// </summary>
		public void  RaiseFileTransfer(string virtualFile, string dateTime, string destination, string originator, string creator, int reasonCode, string reasonText, string[] hash, string signature, int direction)
		{
			server.NotifyEndToEndResponse(btq, virtualFile, dateTime, destination, originator, creator, reasonCode, reasonText, hash, signature, direction);
		}

		/// <summary>
		/// Raises the file event.
		/// </summary>
		public void  RaiseFileEvent(string path, int code)
		{
			server.NotifyEndSession(btq, path, code);
		}
	}
}
