/*
 * Wraps native ICMP echo (ping) calls for IPv4 and IPv6, plus a few SSPI/NTLM security-handle
 * helpers, behind one internal static class. Callers pass the managed structs declared here; each
 * send method copies them into the library's interop structs, makes the native call, then copies
 * the fields back, so `ref` parameters reflect any changes the native side made. Handle methods
 * come in pairs from two native libraries (CICMPDLL and CIPHLPDLL), and a handle should be closed
 * through the wrapper from the same library that created it. The reply readers take a pointer to a
 * reply buffer, such as one from AllocateLocalMemory that a send call has filled, and turn it into
 * the managed reply structs. Security handles travel as boxed `object` values and are unboxed to
 * SecHandle for every call.
 */
using System;
using System.Runtime.InteropServices;

using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
    internal static class IcmpNative
    {
        // ------------------ CIPHLPDLL.cs ------------------

        // Types
        
        public struct IcmpReply
        {
            /// <summary>
            /// IPv4 echo result, filled field by field by ReadEchoReply. Data and
            /// Options.OptionsData stay raw pointers rather than copied bytes; CopyBytesFromPointer
            /// turns a pointer and a length into a managed array.
            /// </summary>
            public int Address;
            public int Status;
            public int RoundTripTime;
            public short DataSize;
            public short Reserved;
            public IntPtr Data;
            public IcmpNative.IpOptions Options;
        }
        
        public struct Ipv6Endpoint
        {
            /// <summary>
            /// Managed form of the IPv6 socket address. SendEcho6 converts it to sockaddr_in6 and
            /// writes every field back afterwards.
            /// </summary>
            public short Family;
            public ushort Port;
            public uint FlowInfo;
            public IcmpNative.Ipv6AddressBytes In6Address;
            public uint ScopeID;

            public Ipv6Endpoint(ushort port, uint flowInfo, byte[] address, uint scopeId)
            {
                // Family is the fixed constant 23 and is not taken from any argument.
                this.Family = (short)23;
                this.Port = port;
                this.FlowInfo = flowInfo;
                this.In6Address = default(IcmpNative.Ipv6AddressBytes);
                // Stores the caller's array reference, not a copy, so later changes to that array
                // show through this endpoint.
                this.In6Address.Bytes = address;
                this.ScopeID = scopeId;
            }
        }
        
        public struct Ipv6AddressBytes
        {
            /// <summary>
            /// Holds the 16 address bytes as a managed array. A `default` instance has Bytes set to
            /// null until it is assigned.
            /// </summary>
            public byte[] Bytes;
        }
        
        public struct Icmp6Address
        {
            /// <summary>
            /// Address part of an IPv6 reply, copied from the native reply by ReadEcho6Reply.
            /// </summary>
            public short Port;
            public int FlowInfo;
            public byte[] Address;
            public long ScopeID;
        }
        
        public struct Icmp6Reply
        {
            public IcmpNative.Icmp6Address Address;
            public uint Status;
            public uint RoundTripTime;
            public IntPtr Data;
        }
        // ------------------ CSystem.cs ------------------
        
        public struct IpOptions {
            /// <summary>
            /// Managed mirror of ip_option_information. The send methods copy all five fields in
            /// before the native call and back out after it.
            /// </summary>
            public byte Ttl;
            public byte Tos;
            public byte Flags;
            public byte OptionsSize;
            public IntPtr OptionsData;
        }

        // CIPHLPDLL.Methods Marshalling
        public static IntPtr CreateIcmpHandle()
        {
            // Creates the handle through CICMPDLL. Close it with CloseIcmpHandle, not the
            // CIPHLPDLL variant.
            return CICMPDLL.IcmpCreateFile();
        }

        public static IntPtr CreateIphlpIcmpHandle()
        {
            // Same call through CIPHLPDLL; pair it with CloseIphlpIcmpHandle and SendEchoViaIphlp.
            return CIPHLPDLL.IcmpCreateFile();
        }

        public static IntPtr CreateIcmp6Handle()
        {
            // The IPv6 handle comes from CIPHLPDLL and is used with SendEcho6.
            return CIPHLPDLL.Icmp6CreateFile();
        }

        public static void CloseIcmpHandle(IntPtr handle)
        {
            CICMPDLL.IcmpCloseHandle(handle);
        }

        public static void CloseIphlpIcmpHandle(IntPtr handle)
        {
            CIPHLPDLL.IcmpCloseHandle(handle);
        }

        // CSystem.Methods Marshalling
        public static IntPtr AllocateLocalMemory(int size)
        {
            // Returns a pointer suitable for a send method's replyBuffer. Free it with
            // FreeLocalMemory once the reply has been read.
            return NSSystem.AllocHLocal(size);
        }

        public static void FreeLocalMemory(ref IntPtr memory)
        {
            // Passed by ref so the helper can update the caller's variable as well as free the
            // block.
            NSSystem.FreeHLocal(ref memory);
        }

        public static byte[] CopyBytesFromPointer(IntPtr pointer, int length)
        {
            // Copies `length` bytes from unmanaged memory into a new managed array, for example
            // the Data pointer of a reply.
            return NSSystem.PtrToByteArray(pointer, length);
        }

        public static string GetLastErrorMessage()
        {
            return NSSystem.FormatLastError();
        }

        public static void ResetLastError()
        {
            // Clearing before a native call means a later GetLastErrorCode or GetLastErrorMessage
            // reports only what that call set.
            NSSystem.ClearLastError();
        }

        public static int GetLastErrorCode()
        {
            return NSSystem.GetLastError();
        }

        // CIPHLPDLL.Methods Marshalling
        public static int SendEchoViaIphlp(IntPtr handle, int destination, byte[] requestData, short requestSize, ref IcmpNative.IpOptions options, IntPtr replyBuffer, int replySize, int timeout)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled ByRef
            ip_option_information vip_option_informationN = new ip_option_information();
            // ip_option_information is a separate interop type, so each option field is copied
            // across before the call instead of passing `options` directly.
            vip_option_informationN.Ttl = options.Ttl;
            vip_option_informationN.Tos = options.Tos;
            vip_option_informationN.Flags = options.Flags;
            vip_option_informationN.OptionsSize = options.OptionsSize;
            vip_option_informationN.OptionsData = options.OptionsData;

            // The return value is passed through unchanged. The caller interprets it together with
            // the reply buffer and the last-error helpers.
            int retVal = CIPHLPDLL.IcmpSendEcho(handle, destination, requestData, requestSize, ref vip_option_informationN, replyBuffer, replySize, timeout);
            // extra marshalling code for Struct instances marshalled ByRef
            options.Ttl = vip_option_informationN.Ttl;
            // Each field is written back to the caller's `options`, so changes the native call
            // made to the local struct are visible after return.
            options.Tos = vip_option_informationN.Tos;
            options.Flags = vip_option_informationN.Flags;
            options.OptionsSize = vip_option_informationN.OptionsSize;
            options.OptionsData = vip_option_informationN.OptionsData;
            // end auto-generated marshalling calling code

            return retVal;
        }

        public static int SendEcho6(IntPtr handle, IntPtr eventHandle, IntPtr apcRoutine, IntPtr apcContext, ref IcmpNative.Ipv6Endpoint source, ref IcmpNative.Ipv6Endpoint destination, byte[] requestData, short requestSize, ref IcmpNative.IpOptions options, IntPtr replyBuffer, int replySize, int timeout)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled ByRef
            ip_option_information vip_option_informationZ = new ip_option_information();
            // Same option copy-in as the IPv4 senders, using a separately named local.
            vip_option_informationZ.Ttl = options.Ttl;
            vip_option_informationZ.Tos = options.Tos;
            vip_option_informationZ.Flags = options.Flags;
            vip_option_informationZ.OptionsSize = options.OptionsSize;
            vip_option_informationZ.OptionsData = options.OptionsData;
            // Source and destination are rebuilt through the sockaddr_in6 constructor from their
            // port, flow info, address bytes and scope id. Each endpoint's own Family is not
            // passed in.
            sockaddr_in6 vsockaddr_in6N = new sockaddr_in6(source.Port, source.FlowInfo, source.In6Address.Bytes, source.ScopeID);
            sockaddr_in6 vsockaddr_in6P = new sockaddr_in6(destination.Port, destination.FlowInfo, destination.In6Address.Bytes, destination.ScopeID);

            // eventHandle, apcRoutine and apcContext are forwarded as given. The reply is written
            // into replyBuffer, up to replySize bytes.
            int retVal = CIPHLPDLL.Icmp6SendEcho2(handle, eventHandle, apcRoutine, apcContext, ref vsockaddr_in6N, ref vsockaddr_in6P, requestData, requestSize, ref vip_option_informationZ, replyBuffer, replySize, timeout);
            // extra marshalling code for Struct instances marshalled ByRef
            options.Ttl = vip_option_informationZ.Ttl;
            options.Tos = vip_option_informationZ.Tos;
            options.Flags = vip_option_informationZ.Flags;
            options.OptionsSize = vip_option_informationZ.OptionsSize;
            options.OptionsData = vip_option_informationZ.OptionsData;
            // extra marshalling code for Struct instances marshalled ByRef
            source.Family = vsockaddr_in6N.Family;
            // After the call the endpoints receive every sockaddr_in6 field, Family included, so a
            // caller-set Family is replaced by the interop struct's value.
            source.Port = vsockaddr_in6N.Port;
            source.FlowInfo = vsockaddr_in6N.FlowInfo;
            source.In6Address.Bytes = vsockaddr_in6N.In6Address.Bytes;
            source.ScopeID = vsockaddr_in6N.ScopeID;
            // extra marshalling code for Struct instances marshalled ByRef
            destination.Family = vsockaddr_in6P.Family;
            destination.Port = vsockaddr_in6P.Port;
            destination.FlowInfo = vsockaddr_in6P.FlowInfo;
            destination.In6Address.Bytes = vsockaddr_in6P.In6Address.Bytes;
            destination.ScopeID = vsockaddr_in6P.ScopeID;
            // end auto-generated marshalling calling code

            return retVal;
        }
        // CICMPDLL.Methods Marshalling
        public static int SendEchoViaIcmp(IntPtr handle, int destination, byte[] requestData, short requestSize, ref IcmpNative.IpOptions options, IntPtr replyBuffer, int replySize, int timeout)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled ByRef
            ip_option_information vip_option_informationN = new ip_option_information();
            // Identical marshalling to SendEchoViaIphlp; only the native library differs, matching
            // a handle from CreateIcmpHandle.
            vip_option_informationN.Ttl = options.Ttl;
            vip_option_informationN.Tos = options.Tos;
            vip_option_informationN.Flags = options.Flags;
            vip_option_informationN.OptionsSize = options.OptionsSize;
            vip_option_informationN.OptionsData = options.OptionsData;

            int retVal = CICMPDLL.IcmpSendEcho(handle, destination, requestData, requestSize, ref vip_option_informationN, replyBuffer, replySize, timeout);
            // extra marshalling code for Struct instances marshalled ByRef
            options.Ttl = vip_option_informationN.Ttl;
            options.Tos = vip_option_informationN.Tos;
            options.Flags = vip_option_informationN.Flags;
            options.OptionsSize = vip_option_informationN.OptionsSize;
            options.OptionsData = vip_option_informationN.OptionsData;
            // end auto-generated marshalling calling code

            return retVal;
        }

        public static long GetEchoReplySize()
        {
            // Marshal.SizeOf gives the unmanaged size of one icmp_echo_reply. A reply buffer must
            // be at least this large for ReadEchoReply to read a full struct, and it is widened to
            // long for the caller.
            return (long)Marshal.SizeOf(typeof(icmp_echo_reply));
        }

        public static IcmpNative.IcmpReply ReadEchoReply(IntPtr reply)
        {
            // PtrToStructure reads one icmp_echo_reply from the start of the buffer. The pointer
            // must be non-zero and point at a filled reply.
            icmp_echo_reply vicmp_echo_reply = (icmp_echo_reply)Marshal.PtrToStructure(reply, typeof(icmp_echo_reply));
            IcmpNative.IcmpReply result;
            result.Address = vicmp_echo_reply.Address;
            result.Status = vicmp_echo_reply.Status;
            result.RoundTripTime = vicmp_echo_reply.RoundTripTime;
            result.DataSize = vicmp_echo_reply.DataSize;
            result.Reserved = vicmp_echo_reply.Reserved;
            result.Data = vicmp_echo_reply.Data;
            result.Options.Ttl = vicmp_echo_reply.Options.Ttl;
            result.Options.Tos = vicmp_echo_reply.Options.Tos;
            result.Options.Flags = vicmp_echo_reply.Options.Flags;
            result.Options.OptionsSize = vicmp_echo_reply.Options.OptionsSize;
            result.Options.OptionsData = vicmp_echo_reply.Options.OptionsData;
            return result;
        }

        public static IcmpNative.Icmp6Reply ReadEcho6Reply(IntPtr reply)
        {
            // Reads one icmp6_echo_reply from the buffer start and copies only the address fields,
            // status, round-trip time and data pointer into the managed reply.
            icmp6_echo_reply vicmp6_echo_reply = (icmp6_echo_reply)Marshal.PtrToStructure(reply, typeof(icmp6_echo_reply));
            IcmpNative.Icmp6Reply result;
            result.Address.Address = vicmp6_echo_reply.Address.Address;
            result.Address.ScopeID = vicmp6_echo_reply.Address.ScopeID;
            result.Address.Port = vicmp6_echo_reply.Address.Port;
            result.Address.FlowInfo = vicmp6_echo_reply.Address.FlowInfo;
            result.Status = vicmp6_echo_reply.Status;
            result.RoundTripTime = vicmp6_echo_reply.RoundTripTime;
            result.Data = vicmp6_echo_reply.Data;
            return result;
        }

        public static void FreeSecurityHandles(ref object context, ref object credentials)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled ByRef
            SecHandle rcvSecHandleKush = (SecHandle)context;
            // Unboxing requires both objects to hold a SecHandle: null throws
            // NullReferenceException and any other type throws InvalidCastException.
            SecHandle rcvSecHandleKbegin = (SecHandle)credentials;

            // The handles are passed by ref and boxed back into the caller's objects afterwards,
            // so the caller sees whatever state FreeHandles leaves in them.
            SystemNTLM.FreeHandles(ref rcvSecHandleKush, ref rcvSecHandleKbegin);
            // extra marshalling code for Struct instances marshalled ByRef
            context = rcvSecHandleKush;
            credentials = rcvSecHandleKbegin;
            // end auto-generated marshalling calling code
        }

        public static string GetContextOrCredentialsNames(object context, object credentials)
        {
            string res = GetContextAttrNames(context);
            // Uses the context's attribute names unless ByteUtility.vp returns true for that
            // result, in which case it queries the credentials instead. Both objects must
            // therefore hold SecHandle values whenever the fallback runs.
            if (ByteUtility.vp(res))
            {
                res = GetCredentialsAttrNames(credentials);
            }

            return res;
        }


        public static byte[] GetAuthToken(string package, string user, string password, string domain, string target, byte[] challenge, bool useCurrentUser, ref object context, ref object credentials, object previousContext, bool useIntegrity, int flags, BlobWriter writer)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled ByRef
            SecHandle rcvSecHandleKeqial = (SecHandle)context;
            // previousContext is also unboxed here, but it is a by-value parameter, so any change
            // the callee makes to its local copy stays local.
            SecHandle rcvSecHandleKFinal = (SecHandle)credentials;
            SecHandle rcvSecHandlePType = (SecHandle)previousContext;

            // The token bytes come straight from SystemNTLM.GetAuthenticationToken. The `writer`
            // argument is not used in this method.
            byte[] retVal = SystemNTLM.GetAuthenticationToken(package, user, password, domain, target, challenge, useCurrentUser, ref rcvSecHandleKeqial, ref rcvSecHandleKFinal, ref rcvSecHandlePType, useIntegrity, flags);
            // extra marshalling code for Struct instances marshalled ByRef
            context = rcvSecHandleKeqial;
            // Only the context and credentials are boxed back, giving the caller updated handles
            // for the next round of the exchange.
            credentials = rcvSecHandleKFinal;
            // end auto-generated marshalling calling code

            return retVal;
        }

        /// <summary>
        /// The context is unboxed to SecHandle for the call; `signed` is passed by ref so the
        /// callee's value reaches the caller.
        /// </summary>
        public static byte[] DecryptNtlmMessage(object context, byte[] message, int length, ref bool signed)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled
            byte[] retVal = SystemNTLM.DecryptMessage((SecHandle)context, message, length, ref signed);
            // end auto-generated marshalling calling code

            return retVal;
        }

        /// <summary>
        /// Unboxes the context and returns SystemNTLM's attribute-name string unchanged.
        /// GetContextOrCredentialsNames calls this first.
        /// </summary>
        public static string GetContextAttrNames(object context)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled
            string retVal = SystemNTLM.QueryContextAttrNames((SecHandle)context);
            // end auto-generated marshalling calling code

            return retVal;
        }

        /// <summary>
        /// Credentials counterpart of GetContextAttrNames, used as the fallback in
        /// GetContextOrCredentialsNames.
        /// </summary>
        public static string GetCredentialsAttrNames(object credentials)
        {

            // begin auto-generated marshalling calling code
            // extra marshalling code for Struct instances marshalled
            string retVal = SystemNTLM.QueryCredentialsAttrNames((SecHandle)credentials);
            // end auto-generated marshalling calling code

            return retVal;
        }
    };
}
