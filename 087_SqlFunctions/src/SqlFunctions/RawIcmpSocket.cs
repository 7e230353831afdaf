using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SqlFunctions
{
    using M = ByteUtility;
    
    /// @summary
    /// ICMP client class.
    /// 
    internal sealed partial class RawIcmpSocket
        : UdpSocketChannel
    {
        /// @summary
        /// Initializes class members.
        /// 
        public override void Reset()
        {
            bvu = false;
            bvv = false;
            P = IntPtr.Zero;
            
            S = false;
            
            C = 0;
            bvw = true;
            N = -1;

            this.K = 0;
            this.h = 0;
        }

        /// @summary
        /// Gets value to use ICMP.dll/msvcrt.dll to communicate with
        /// ICMP.  A setting of true requests that this component work
        /// with icmp.dll on Windows for enhanced fuctionality.
        /// 
        protected bool ShouldBindLocal()
        {
            return bvu;
        }

        /// @summary
        /// Sets value to use ICMP.dll/msvcrt.dll to communicate with
        /// ICMP.
        /// 
        protected void SetIcmpDllEnabled(bool aa)
        {
            bvu = aa;
            
            if (bvu) {
                Mg(60);
            }
        }

        /// @summary
        /// Gets value to use IPHLPAPI.dll/msvcrt.dll to communicate with
        /// ICMP.  A setting of true requests that this component work
        /// with iphlpapi.dll on Windows for enhanced functionality.
        /// 
        protected bool IsIphlpDllEnabled()
        {
            return bvv;
        }

        /// @summary
        /// Sets value to use IPHLPAPI.dll/msvcrt.dll to communicate with
        /// ICMP.
        /// 
        protected void SetIphlpDllEnabled(bool aa)
        {
            bvv = aa;
            
            if (bvv) {
                Mg(60);
            }
        }

        /// @summary
        /// Gets the ReceiveAllMode.
        /// 
        internal int IsActive()
        {
            return N;
        }

        /// @summary
        /// Sets the ReceiveAllMode.  Note that all of these ReceiveAllMode
        /// modes require:
        /// - TcpIpProt = iptALL
        /// - Elevated security
        /// 
        /// None = 0
        /// Promiscious = 1 works on all local packets
        /// Multicast = 2 works on all multicast packets
        /// IPOnly = 3 works on all local IP packets
        /// 
        internal void SetReceiveAllMode(int aa)
        {
            try
            {
                if (socket != null && (aa >= 0) && (aa <= 3))
                {
                    socket.IOControl(IOControlCode.ReceiveAll,
                        new byte[] { (byte)aa, 0, 0, 0 },
                        ChannelBase.N);
                }
                
                N = aa;
            }
            catch (Exception aa2)
            {
                string aa0 = "Could not set ReceiveAll: " + CngException.v(aa2);
                throw new CngException(202, aa0);
            }
        }

        /// @summary
        /// Returns the Timeout as an Integer value, in milliseconds,
        /// to be supplied to MS ICMP.dll/IPHLPAPI.dll.
        /// 
        protected int GetTimeoutMilliseconds()
        {
            return u() * axx;
        }

        /// @summary
        /// This function provides access to all runtime properties
        /// for the contained component.
        /// 
        protected internal override string ReadOrWriteProperty(ConfigItem aa)
        {
            if (aa.e("UseICMPDLL"))
            {
                if (aa.f())
                {
                    return ShouldBindLocal().ToString() ?? "";
                }
                
                if (!ChannelBase.O() && aa.b())
                {
                    throw new CngException(702,
                        "UseICMPDLL is not supported on this operating system.");
                }
                
                SetIcmpDllEnabled(aa.b());
            }
            else if (aa.e("UseIPHLPDLL"))
            {
                if (aa.f())
                {
                    return IsIphlpDllEnabled().ToString() ?? "";
                }
                
                if (!ChannelBase.O() && aa.b())
                {
                    throw new CngException(702,
                        "UseIPHLPDLL is not supported on this operating system.");
                }
                
                SetIphlpDllEnabled(aa.b());
            }
            else if (aa.e("IcmpDllTimeout")
                || aa.e("IphlpDllTimeout"))
            {
                if (aa.f())
                {
                    return u().ToString(); 
                }
                
                if (!ChannelBase.O()) {
                    throw new CngException(702,
                        aa.m() + " is not supported on this operating system.");
                }

                Mg(aa.z());
            }
            else if (aa.e("MaxMessageSize")) 
            {
                if (aa.f())
                {
                    return GetMaxMessageSize().ToString();
                }
                
                SetMaxMessageSize(aa.z());
            }
            else if (aa.e("MulticastTTL"))
            {
                if (aa.f())
                {
                    return GetMulticastTtl().ToString(); 
                }
                
                SetMulticastTtl(aa.z());
            }
            else if (aa.e("UseThreads"))
            {
                if (aa.f())
                {
                    return bvw.ToString() ?? "";
                }
                
                bvw = aa.b();
            }
            else if (aa.e("ReceiveAllMode"))
            {
                if (aa.f())
                {
                    return IsActive().ToString();
                }
                
                SetReceiveAllMode(aa.z());
            }
            else if (aa.e("UseConnection"))
            {
                if (aa.f())
                {
                    return ShouldConnectOnBind().ToString() ?? "";
                } 
                else 
                {
                    SetConnectOnBind(aa.b());
                    return "";
                }
            }
            else 
            {
                return base.ReadOrWriteProperty(aa);
            }
            
            return "";
        }

        /// <summary>
        /// Returns the internet checksum of the ICMP packet.
        /// </summary>
        private ushort ComputeChecksum(byte[] aa, 
                         int ab, 
                         int ac,
                         byte[] ad)
        {
            int ae = (ac / 2) + (ac % 2); // number of words
            ushort [] af = new ushort [ae];

            // read bytes into an array of words
            int ag = 0;
            int ah = 0;
            
            if (ad != null) {
                ah = ad.Length;
                af = new ushort[ae + (ad.Length / 2)];
                
                int ak = 0;
                for (ag = 0; ag < ah / 2; ag++) {
                    af[ag] = BitConverter.ToUInt16(ad, ak);
                    ak += sizeof(ushort);
                }
            }
            
            int ai = 0;
            for (; ag < ((ah / 2) + (ac / 2)); ag++) {
                af[ag] = BitConverter.ToUInt16(aa, ai + ab);
                ai += sizeof(ushort);
            }
            if (ai < ac) {
                af[ag] = BitConverter.ToUInt16(new byte[] { aa[ai + ab], 0 }, 0);
            }
            
            // compute the checksum
            int aj = 0;
            for (int al = 0; al < af.Length; al++) {
                aj += Convert.ToInt32(af[al]);
            }
    
            aj = (aj >> 16) + (aj & 0xffff);
            aj += (aj >> 16);

            return (ushort)~aj;
        }

        /// @summary
        /// Socket family.
        /// 
        protected override SocketType GetSocketType()
        {
            return SocketType.Raw;
        }

        /// @summary
        /// Socket protocol.
        /// 
        protected override ProtocolType GetProtocolType()
        {
            if (useIPv6) {
                return ProtocolType.IcmpV6;
            }
            return ProtocolType.Icmp;
        }

        /// @summary
        /// Initialize remote host and remote port.
        /// 
        protected override void ResolveRemoteEndPoint()
        {
            if (remoteEndPoint == null)
            {
                if (remoteAddress == null) {
                    throw new CngException(102, "The RemoteHost address is invalid.");
                }
                
                remoteEndPoint = new IPEndPoint(remoteAddress, GetRemotePort());
            }
        }

        /// @summary
        /// Initialize IP address and port.
        /// 
        protected override void OpenSocket()
        {
            if (ShouldBindLocal() || IsIphlpDllEnabled())
            {
                if (P == IntPtr.Zero)
                {
                    if (IsIphlpDllEnabled()) {
                        P = useIPv6 ? IcmpNative.CreateIcmp6Handle() : IcmpNative.CreateIphlpIcmpHandle();
                    }
                    else {
                        P = IcmpNative.CreateIcmpHandle();
                    }
                }
                
                if (P == IntPtr.Zero) {
                    string aa = "Can't create ICMP handle: " + IcmpNative.GetLastErrorMessage();
                    throw new CngException(0, aa);
                }
            }
            else {
                base.OpenSocket();
            }
        }
        
        /// @summary
        /// Uninitializes class library/dispose.
        /// 
        protected override void CloseSocket() 
        {
            if (ShouldBindLocal() || IsIphlpDllEnabled())
            {
                if (P != IntPtr.Zero)
                {
                    if (IsIphlpDllEnabled()) {
                        IcmpNative.CloseIphlpIcmpHandle(P);
                    }
                    else {
                        IcmpNative.CloseIcmpHandle(P);
                    }
                }
                P = System.IntPtr.Zero;
            }
            else {
                base.CloseSocket();
            }
        }

        /// @summary
        /// Delivers the given packet.
        /// 
        internal override void SendBuffer(byte[] aa, int ab, int ac)
        {
            if (aa == null || ac == 0) {
                return;
            }
            
            lock (((ChannelBase) this).B) {
                S = false;
                
                bool af = u() > 0 && (!ShouldBindLocal() && !IsIphlpDllEnabled());
                if (af) {
                    ((JsonReaderBase) this).v();
                }
                
                SendIcmpMessage(aa, ab, ac);

                // cannot use base timeout since we don't get notifications
                while (af && ((UdpSocketChannel) this).IsActive() && (!S)) { 
                    b();
                }
            }
        }

        /// @summary
        /// Sends an ICMP message with the given data. To provide a data length
        /// that is not a multiple of 2, set the PadPacket property to True.
        /// 
        internal void SendIcmpMessage(byte[] aa,
                        int ab, 
                        int ac)
        {
            if (aa == null || ac == 0) {
                return;
            }

            lock (((ChannelBase) this).B)
            {
                // check ip version
                if (ShouldBindLocal() || IsIphlpDllEnabled())
                {
                    if (useIPv6 && !IsIphlpDllEnabled()) {
                        throw new CngException(702,
                            "IPv6 is not supported when the UseICMPDLL configuration is set to true. Please set UseIPHLPDLL instead.");
                    }

                    // dll send
                    SendViaDll(aa, ab, ac);
                }
                else
                {
                    if (!((UdpSocketChannel) this).IsActive()) {
                        throw new CngException(109,
                            "Control must be Active for this operation.");
                    }

                    // size checks
                    if (ac > GetMaxPacketSize()) {
                        throw new CngException(118, 
                            "Message can't be longer than MaxMessageSize.");
                    }
                    
                    // ipv6 is required to compute the checksum
                    byte[] af = null;

                    // packet and data length
                    int ag = ac + 4;
                    if (B && ((ag % 2) == 1)) {
                        ag++;
                    }
                    
                    // copy data
                    byte[] ah = new byte[ag];
                    
                    if (useIPv6) {
                        af = new byte[40];

                        // source address
                        byte[] ai = null;
                        if (socket.LocalEndPoint != null) {
                            ai = ((IPEndPoint) socket.LocalEndPoint).Address.GetAddressBytes();
                        } else {
                            ai = localAddress.GetAddressBytes();
                        }
                        Array.Copy(ai, 0, af, 0, ai.Length);

                        // destination address
                        ai = remoteAddress.GetAddressBytes();
                        Array.Copy(ai, 0, af, 16, ai.Length);
                        
                        // total payload length
                        M.RU(ah.Length, af, 32);

                        // next header
                        M.RU(58, af, 36);
                    }
                    
                    // type
                    ah[0] = this.K;
                    
                    // code
                    ah[1] = this.h;
                    
                    // initialize the checksum to zero
                    Array.Copy(BitConverter.GetBytes((ushort)0), 0, ah, 2, sizeof(ushort));
                    
                    // add the data to the array
                    Array.Copy(aa, ab, ah, 4, ac);
                    
                    // compute the checksum of the packet
                    Array.Copy(BitConverter.GetBytes(ComputeChecksum(ah, 0, ah.Length, af)), 0, ah, 2, sizeof(ushort));

                    // send the data
                    if (!acceptConnections) {
                        base.SendBuffer(ah, 0, ah.Length);
                    }
                }
            }
        }
        
        /// @summary
        /// Sends the given message(s) using the ICMP.dll class library.
        ///
        private void SendViaDll(byte[] aa, 
                       int ab,
                       int ac)
        {
            if (remoteAddress == null) {
                throw new CngException(102, "The RemoteHost address is invalid.");
            }
            if (P == IntPtr.Zero) {
                throw new CngException(109,
                    "Control must be Active for this operation.");
            }
            if (ac > GetMaxMessageSize()) {
                throw new CngException(118, 
                    "Message can't be longer than MaxMessageSize.");
            }
            
            // prepare IcmpSendEcho() parameters
            SendWorker ad = new SendWorker();
            ad.C = this;
            ad.K = new IcmpSendRequest();
            ad.K.D = M.H(aa, ab, ac);
            ad.K.C = new IcmpNative.IpOptions();     // icmp options structure
            ad.K.C.Ttl = (byte)((GetTimeToLive() > 0) 
                ? GetTimeToLive()
                : 0XFF); // time to live
            ad.K.C.Tos = K; // type of service
            
            ad.K.C.Flags = 0;
            ad.K.C.OptionsSize = 0;
            
            // there really isn't any protocol options for ICMP, so
            // this structure is not needed
            ad.K.C.OptionsData = IntPtr.Zero; // pointer to data
            
            if (!l) {
                ((JsonReaderBase) this).v();
            }
            
            // in addition to the data, the user receives back an
            // ICMP_ECHO_REPLY which is filled in by ICMP.dll
            ad.K.J = GetMaxMessageSize();
            
            // allocate the reply buffer
            ad.K.bvx = IcmpNative.AllocateLocalMemory(ad.K.J);
            ad.K.K = false;
            
            // send in main thread or alternate threads depending on configuration
            if (bvw)
            {
                lock (((ChannelBase) this).B)
                {
                    Task.Run(ad.Run);

                    while (!ad.K.K) {
                        b();
                    }

                    ((ChannelBase) this).T();
                }
            }
            else {
                SendEcho(ad.K);
            }

            // check for error
            if (ad.K.bvy != null) {
                throw ad.K.bvy;
            }
            
            // iterate the echo reply structures to find out the address
            // of every host that replied
            long ae = (long) ad.K.bvx;
            long af = IcmpNative.GetEchoReplySize();

            int ai = 0;
            while (ai < ad.K.R)
            {	
                // next ICMP_ECHO_REPLY
                int aj;            // reply status
                IntPtr ak = new IntPtr();  // buffer containing reply data
                int al;               // bytes in Data
                IPAddress am;        // address of host that replied
                
                // read the structure
                // parse the reply
                if (useIPv6)
                {
                    IcmpNative.Icmp6Reply ar = IcmpNative.ReadEcho6Reply((IntPtr) ae);
                    aj = (int) ar.Status;
                    ak = new IntPtr(ae + (36));
                    al = (int) aa.Length;
                    af = 36 + al;
                    
                    am = new IPAddress(ar.Address.r);
                }
                else
                {
                    IcmpNative.IcmpReply @as = IcmpNative.ReadEchoReply((IntPtr) ae);
                    aj = @as.Status;
                    ak = @as.Data;
                    al = (int) @as.DataSize;
                    af = IcmpNative.GetEchoReplySize();
                    
                    am = new IPAddress((long)(uint) @as.Address);
                }

                // process reply information
                int an = 0;
                switch (aj)
                {
                    case 11002:
                    case 11003:
                    case 11004:
                    case 11005:
                        an = 3;
                        break;
                    case 11013:
                    case 11014:
                        an = 11;
                        break;
                    case 11010:
                        return;
                }

                // get the user and reply data from Data
                byte[] ao = IcmpNative.CopyBytesFromPointer(ak, al);
                
                // track
                ((JsonReaderBase) this).k(ao.Length);
                
                // notify
                DispatchReceived(an, 0, ao, false, am.ToString(), ad.K.bvz);
                
                ai++;
                ae += af;
            }
            
            // delete
            IcmpNative.FreeLocalMemory(ref ad.K.bvx);
        }
        
        /// @summary
        /// Send using the given data.
        /// 
        private void SendEcho(object aa)
        {
            IcmpSendRequest ab = (IcmpSendRequest) aa;
            if (ab == null) {
                return;
            }
            
            // initialize
            ab.K = false;
            ab.R = 0;
            ab.bvy = null;
            IcmpNative.ResetLastError();
            
            Stopwatch ac = new Stopwatch();
            ac.Start();

            try
            {
                lock (((ChannelBase) this).B)
                {
                    if (IsIphlpDllEnabled())
                    {
                        if (useIPv6)
                        {
                            IcmpNative.Ipv6Endpoint af = localAddress.AddressFamily == AddressFamily.InterNetworkV6
                                ? new IcmpNative.Ipv6Endpoint(0, 0, localAddress.GetAddressBytes(), 0)
                                : new IcmpNative.Ipv6Endpoint(0, 0, new byte[16], 0);

                            IcmpNative.Ipv6Endpoint ag = new IcmpNative.Ipv6Endpoint(0, 0, remoteAddress.GetAddressBytes(), 0);

                            ab.R = IcmpNative.SendEcho6(P, IntPtr.Zero, IntPtr.Zero,
                                                 IntPtr.Zero, ref af, ref ag,
                                                 ab.D, (short) ab.D.Length,
                                                 ref ab.C, ab.bvx,
                                                 ab.J, GetTimeoutMilliseconds());
                        }
                        else
                        {
                            ab.R = IcmpNative.SendEchoViaIphlp(P, (int) remoteAddress.Address, ab.D,
                                                 (short) ab.D.Length, ref ab.C, ab.bvx,
                                                 ab.J, GetTimeoutMilliseconds());
                        }
                    }
                    else
                    {
                        ab.R = IcmpNative.SendEchoViaIcmp(P, (int) remoteAddress.Address, ab.D,
                                             (short) ab.D.Length, ref ab.C, ab.bvx,
                                             ab.J, GetTimeoutMilliseconds());
                    }
                    
                    ac.Stop();
                    ab.bvz = ac.ElapsedMilliseconds;
                }
            }
            catch (Exception ah)
            {
                ab.bvy = ah;
            }
            finally
            {
                ac.Stop();
                
                ab.K = true;
                
                if (ab.R == 0)
                {
                    if (IcmpNative.GetLastErrorCode() == 11010)
                    {
                        ab.bvy = new CngException(201, "Timeout.");
                    }
                    else
                    {
                        ab.bvy = new CngException(700, IcmpNative.GetLastErrorMessage());
                    }
                }
            }
        }

        /// @summary
        /// Sets the MaxMessageSize.
        /// 
        internal void SetMaxMessageSize(int aa)
        {
            if (aa > 65536 - 20) {
                aa = 65536 - 20;
            }
            
            SetMaxPacketSize(aa + 20);
        }

        /// @summary
        /// Gets the MaxMessageSize.
        /// 
        internal int GetMaxMessageSize() {
            return GetMaxPacketSize() - 20;
        }

        /// @summary
        /// Gets the Internet Time-to-Live (TTL).
        /// 
        internal override int GetTimeToLive()
        {
            if (socket != null)
            {
                try {
                    timeToLive = (int)socket.GetSocketOption(
                        useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
                               SocketOptionName.IpTimeToLive);
                } catch {}
            }
            
            return timeToLive;
        }

        /// @summary
        /// Sets the Internet Time-to-Live (TTL).
        /// 
        internal override void SetTimeToLive(int aa)
        {
            timeToLive = (aa > 0) ? aa : 0xFF;
            
            if (socket != null && timeToLive != 0)
            {
                try {
                    socket.SetSocketOption(
                        useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, 
                              SocketOptionName.IpTimeToLive, timeToLive);
                }
                catch (Exception al) {
                    throw new CngException(700, "Could not set TimeToLive [" + al.ToString() + "].");
                }
            }
        }

        /// @summary
        /// Gets the multicast Time-to-Live (TTL).
        /// 
        private int GetMulticastTtl()
        {
            if (socket != null)
            {
                try {
                    C = (int) socket.GetSocketOption(
                        useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP,
                               SocketOptionName.MulticastTimeToLive);
                } catch {}
            }
            
            return C;
        }

        /// @summary
        /// Sets the multicast Time-to-Live (TTL).
        /// 
        private void SetMulticastTtl(int aa)
        {
            C = (aa > 0) ? aa : 1;
            
            if (socket != null && aa != 0)
            {
                try {
                    socket.SetSocketOption(
                        useIPv6 ? SocketOptionLevel.IPv6 : SocketOptionLevel.IP, 
                              SocketOptionName.MulticastTimeToLive, aa);
                }
                catch (Exception al) {
                    throw new CngException(700, "Could not set Multicast TimeToLive [" + al.ToString() + "].");
                }
            }
        }

        /// @summary
        /// Synchronize the component with properties of the given socket.
        /// 
        protected override void ApplySocketOptions()
        {
            try {
                SetReceiveAllMode(N);
                SetMulticastTtl(C);
            } catch {
                C = GetMulticastTtl();
            }
            
            base.ApplySocketOptions();
        }

        /// @summary
        /// Handler for data.
        /// 
        public override void OnDataReceived(byte[] aa,
                                string ab,
                                int ac)
        {
            S = true;

            // the ICMP (or ICMPv6) portion is next
            if (useIPv6)
            {
                // type
                int ad = aa[0];

                // code
                int ae = aa[1];
                
                // start of data
                int af = 4;
                byte[] ag = new byte[aa.Length - af];

                Array.Copy(aa, af, ag, 0, ag.Length);
                
                // copy checksum before we overwrite it since it seems like
                // ipv6 computes the checksum and fills it in..

                // checksum sent with the packet
                ushort ah = BitConverter.ToUInt16(aa, 2);
                
                // clear the icmp checksum field in the packet
                Array.Copy(BitConverter.GetBytes((ushort)0), 0, aa, 2, sizeof(ushort));

                byte[] ai = new byte[40];
                
                // source address
                byte[] aj = IPAddress.Parse(ab).GetAddressBytes();

                Array.Copy(aj, 0, ai, 0, aj.Length);

                // destination address
                if (socket.LocalEndPoint != null) {
                    aj = ((IPEndPoint) socket.LocalEndPoint).Address.GetAddressBytes();
                } else {
                    aj = localAddress.GetAddressBytes();
                }

                Array.Copy(aj, 0, ai, 16, aj.Length);

                // total payload length
                M.RU(aa.Length, ai, 32);

                // next header
                M.RU(58, ai, 36);

                ushort ak = ComputeChecksum(aa, 0, aa.Length, ai);
                
                DispatchReceived(ad, ae, ag, ah == ak, ab, 0);
            } else {
                // add remaining data bytes
                int al = aa.Length - 20;
                if (al <= 0) {
                    return;
                }

                // error if DataLength is too short
                // minimum packet size [tested = 12 bytes]
                if (al < 8)
                {
                    CngException am = new CngException(119, "Message too short.");
                    OnError(am.f(), am.Q());
                    return;
                }

                // checksum sent with the packet
                ushort an = BitConverter.ToUInt16(aa, 22);

                // clear the icmp checksum field in the packet
                Array.Copy(BitConverter.GetBytes((ushort)0), 0, aa, 22, sizeof(ushort));

                // compute the checksum
                ushort ao = ComputeChecksum(aa, 20, al, null);
                
                // type
                int ap = aa[20];

                // code
                int aq = aa[21];
                
                // start of data
                int ar = 4;
                byte[] @as = new byte[al - ar];
                
                Array.Copy(aa, 20 + ar, @as, 0, @as.Length);

                DispatchReceived(ap, aq, @as, an == ao, ab, 0);
            }
        }
        
        /// @summary
        /// Notification.
        /// 
        public void DispatchReceived(int aa,
                      int ab,
                      byte[] ac,
                      bool ad,
                      string ae,
                      long af)
        {
            if (D != null && coo == null) {
                D.C(aa, ab, ac, ad ? 1 : 0, ae);
            }
        }
        
        /// @summary
        /// Notification.
        /// 
        public override void OnError(int aa,
                                string ab)
        {
            if (D != null) {
                D.U(aa, ab);
            }
        }

        /// @summary
        /// Runs a send on a worker thread.
        /// 
        private sealed partial class SendWorker
        {
            public SendWorker()
            {
            }

            internal void Run()
            {
                C.SendEcho(this.K);
            }
        }
    }
}
