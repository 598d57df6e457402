/*
 * Declares the COM types of the Windows Firewall type library that Program needs, as embedded
 * interop types matched to that library by GUID and name. Program creates objects by ProgID or
 * class ID and reaches the profile through INetFwMgr.LocalPolicy.CurrentProfile. The enums supply
 * the values written into rule properties, and each member's DispId is its dispatch ID within its
 * interface.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace NetFwTypeLib {
    /// <summary>
    /// TypeIdentifier ties this enum to the type library GUID and full type name, so it counts as
    /// the same type as one embedded by another assembly.
    /// </summary>
    [TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_PROTOCOL_")]
    public enum NET_FW_IP_PROTOCOL_ {
        
        /// <summary>
        /// These values are IP protocol numbers: 6 for TCP, 17 for UDP.
        /// </summary>
        NET_FW_IP_PROTOCOL_TCP = 6,
        
        NET_FW_IP_PROTOCOL_UDP = 17,
        
        /// <summary>
        /// 256 lies past the 0 to 255 range of protocol numbers, so it cannot clash with a real
        /// protocol.
        /// </summary>
        NET_FW_IP_PROTOCOL_ANY = 256,
    }
    
    [TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_ {
        
        /// <summary>
        /// Program passes ALL for both its program rule and its port rule.
        /// </summary>
        NET_FW_SCOPE_ALL = 0,
        
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        
        NET_FW_SCOPE_CUSTOM = 2,
        
        NET_FW_SCOPE_MAX = 3,
    }
    
    [TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_VERSION_")]
    public enum NET_FW_IP_VERSION_ {
        
        NET_FW_IP_VERSION_V4 = 0,
        
        NET_FW_IP_VERSION_V6 = 1,
        
        /// <summary>
        /// ANY is its own value, not V4 and V6 combined as flags, since V4 | V6 would be 1.
        /// </summary>
        NET_FW_IP_VERSION_ANY = 2,
        
        NET_FW_IP_VERSION_MAX = 3,
    }
    
    /// <summary>
    /// ComImport with GuidAttribute binds this interface to the COM interface of that IID; the
    /// empty TypeIdentifier takes its identity from that GUID.
    /// </summary>
    [ComImport()]
    [GuidAttribute("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    [TypeIdentifierAttribute()]
    public interface INetFwMgr {
        
        INetFwPolicy LocalPolicy {
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            [DispIdAttribute(1)]
            get;
        }
    }
    
    [ComImport()]
    [GuidAttribute("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    [TypeIdentifierAttribute()]
    public interface INetFwPolicy {
        
        INetFwProfile CurrentProfile {
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            [DispIdAttribute(1)]
            get;
        }
    }
    
    [ComImport()]
    [GuidAttribute("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [TypeIdentifierAttribute()]
    public interface INetFwProfile {
        
        /// <summary>
        /// authorizePort adds its TCP port rule to this collection, while authorizeProgram uses
        /// AuthorizedApplications.
        /// </summary>
        INetFwOpenPorts GloballyOpenPorts {
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            [DispIdAttribute(8)]
            get;
        }
        
        INetFwAuthorizedApplications AuthorizedApplications {
            [return: MarshalAsAttribute(UnmanagedType.Interface)]
            [DispIdAttribute(10)]
            get;
        }
    }
    
    /// <summary>
    /// Inheriting IEnumerable lets callers loop over the profile's open ports with foreach.
    /// </summary>
    [ComImport()]
    [GuidAttribute("C0E9D7FA-E07E-430A-B19A-090CE82D92E2")]
    [TypeIdentifierAttribute()]
    public interface INetFwOpenPorts : System.Collections.IEnumerable {
        
        [DispIdAttribute(2)]
        void Add([MarshalAsAttribute(UnmanagedType.Interface)] [InAttribute()] INetFwOpenPort Port);
    }
    
    [ComImport()]
    [GuidAttribute("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7")]
    [TypeIdentifierAttribute()]
    public interface INetFwOpenPort {
        
        /// <summary>
        /// Strings cross as BSTRs in both directions; authorizePort stores appTitle here.
        /// </summary>
        string Name {
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            [DispIdAttribute(1)]
            get;
            [param: In()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            [DispIdAttribute(1)]
            set;
        }
        
        NET_FW_IP_VERSION_ IpVersion {
            // Each DispId is fixed by the COM interface, so changing one would route dispatch
            // calls to a different property.
            [DispIdAttribute(2)]
            get;
            [param: In()]
            [DispIdAttribute(2)]
            set;
        }
        
        NET_FW_IP_PROTOCOL_ Protocol {
            [DispIdAttribute(3)]
            get;
            [param: In()]
            [DispIdAttribute(3)]
            set;
        }
        
        /// <summary>
        /// authorizePort writes the number Main parsed straight into this property, with no range
        /// check on this side.
        /// </summary>
        int Port {
            [DispIdAttribute(4)]
            get;
            [param: In()]
            [DispIdAttribute(4)]
            set;
        }
        
        NET_FW_SCOPE_ Scope {
            [DispIdAttribute(5)]
            get;
            [param: In()]
            [DispIdAttribute(5)]
            set;
        }
        
        /// <summary>
        /// Program sets this to true on each rule before adding it.
        /// </summary>
        bool Enabled {
            [DispIdAttribute(7)]
            get;
            [param: In()]
            [DispIdAttribute(7)]
            set;
        }
    }
    
    [ComImport()]
    [GuidAttribute("644EFD52-CCF9-486C-97A2-39F352570B30")]
    [TypeIdentifierAttribute()]
    public interface INetFwAuthorizedApplications : System.Collections.IEnumerable {
        
        [DispIdAttribute(2)]
        void Add([MarshalAsAttribute(UnmanagedType.Interface)] [In()] INetFwAuthorizedApplication app);
        
        /// <summary>
        /// Removal goes by image file name, the same string that authorizeProgram stored in
        /// ProcessImageFileName.
        /// </summary>
        [DispIdAttribute(3)]
        void Remove([MarshalAsAttribute(UnmanagedType.BStr)] [In()] string imageFileName);
    }
    
    [ComImport()]
    [GuidAttribute("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
    [TypeIdentifierAttribute()]
    public interface INetFwAuthorizedApplication {
        
        string Name {
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            [DispIdAttribute(1)]
            get;
            [param: In()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            [DispIdAttribute(1)]
            set;
        }
        
        /// <summary>
        /// Full path of the executable the rule covers; removeProgram later finds the rule by this
        /// same string.
        /// </summary>
        string ProcessImageFileName {
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            [DispIdAttribute(2)]
            get;
            [param: In()]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            [DispIdAttribute(2)]
            set;
        }
        
        NET_FW_IP_VERSION_ IpVersion {
            [DispIdAttribute(3)]
            get;
            [param: In()]
            [DispIdAttribute(3)]
            set;
        }
        
        NET_FW_SCOPE_ Scope {
            [DispIdAttribute(4)]
            get;
            [param: In()]
            [DispIdAttribute(4)]
            set;
        }
        
        bool Enabled {
            [DispIdAttribute(6)]
            get;
            [param: In()]
            [DispIdAttribute(6)]
            set;
        }
    }
}
