namespace Pridevex.ZWave.SecurityCustomHAL.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] NetworkKey {
            get {
                return ((byte[])(this["NetworkKey"]));
            }
            set {
                this["NetworkKey"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] StorageCustomHAL {
            get {
                return ((byte[])(this["StorageCustomHAL"]));
            }
            set {
                this["StorageCustomHAL"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SecurityTestEnabled {
            get {
                return ((bool)(this["SecurityTestEnabled"]));
            }
            set {
                this["SecurityTestEnabled"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SecurityDisableAllTimers {
            get {
                return ((bool)(this["SecurityDisableAllTimers"]));
            }
            set {
                this["SecurityDisableAllTimers"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludingController {
            get {
                return ((bool)(this["IncludingController"]));
            }
            set {
                this["IncludingController"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidNonceNKS {
            get {
                return ((bool)(this["InvalidNonceNKS"]));
            }
            set {
                this["InvalidNonceNKS"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] InvalidNonceNKSValue {
            get {
                return ((byte[])(this["InvalidNonceNKSValue"]));
            }
            set {
                this["InvalidNonceNKSValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidMACNKS {
            get {
                return ((bool)(this["InvalidMACNKS"]));
            }
            set {
                this["InvalidMACNKS"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidNKS {
            get {
                return ((bool)(this["InvalidNKS"]));
            }
            set {
                this["InvalidNKS"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] InvalidMACNKSValue {
            get {
                return ((byte[])(this["InvalidMACNKSValue"]));
            }
            set {
                this["InvalidMACNKSValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] InvalidNKSValue {
            get {
                return ((byte[])(this["InvalidNKSValue"]));
            }
            set {
                this["InvalidNKSValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidSchemeGet {
            get {
                return ((bool)(this["InvalidSchemeGet"]));
            }
            set {
                this["InvalidSchemeGet"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int InvalidSchemeGetValue {
            get {
                return ((int)(this["InvalidSchemeGetValue"]));
            }
            set {
                this["InvalidSchemeGetValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidSchemeInherit {
            get {
                return ((bool)(this["InvalidSchemeInherit"]));
            }
            set {
                this["InvalidSchemeInherit"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int InvalidSchemeInheritValue {
            get {
                return ((int)(this["InvalidSchemeInheritValue"]));
            }
            set {
                this["InvalidSchemeInheritValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelaySchemeGet {
            get {
                return ((bool)(this["DelaySchemeGet"]));
            }
            set {
                this["DelaySchemeGet"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelaySchemeGetValue {
            get {
                return ((int)(this["DelaySchemeGetValue"]));
            }
            set {
                this["DelaySchemeGetValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelayNonceGetIC {
            get {
                return ((bool)(this["DelayNonceGetIC"]));
            }
            set {
                this["DelayNonceGetIC"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelayNonceGetICValue {
            get {
                return ((int)(this["DelayNonceGetICValue"]));
            }
            set {
                this["DelayNonceGetICValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelayKeySet {
            get {
                return ((bool)(this["DelayKeySet"]));
            }
            set {
                this["DelayKeySet"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelayKeySetValue {
            get {
                return ((int)(this["DelayKeySetValue"]));
            }
            set {
                this["DelayKeySetValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelayNonceReportIC {
            get {
                return ((bool)(this["DelayNonceReportIC"]));
            }
            set {
                this["DelayNonceReportIC"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelayNonceReportICValue {
            get {
                return ((int)(this["DelayNonceReportICValue"]));
            }
            set {
                this["DelayNonceReportICValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelaySchemeInherit {
            get {
                return ((bool)(this["DelaySchemeInherit"]));
            }
            set {
                this["DelaySchemeInherit"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelaySchemeInheritValue {
            get {
                return ((int)(this["DelaySchemeInheritValue"]));
            }
            set {
                this["DelaySchemeInheritValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IncludedNode {
            get {
                return ((bool)(this["IncludedNode"]));
            }
            set {
                this["IncludedNode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidNonceNKV {
            get {
                return ((bool)(this["InvalidNonceNKV"]));
            }
            set {
                this["InvalidNonceNKV"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] InvalidNonceNKVValue {
            get {
                return ((byte[])(this["InvalidNonceNKVValue"]));
            }
            set {
                this["InvalidNonceNKVValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidMACNKV {
            get {
                return ((bool)(this["InvalidMACNKV"]));
            }
            set {
                this["InvalidMACNKV"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] InvalidMACNKVValue {
            get {
                return ((byte[])(this["InvalidMACNKVValue"]));
            }
            set {
                this["InvalidMACNKVValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidNKV {
            get {
                return ((bool)(this["InvalidNKV"]));
            }
            set {
                this["InvalidNKV"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] InvalidNKVValue {
            get {
                return ((byte[])(this["InvalidNKVValue"]));
            }
            set {
                this["InvalidNKVValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InvalidSchemeReport {
            get {
                return ((bool)(this["InvalidSchemeReport"]));
            }
            set {
                this["InvalidSchemeReport"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public int InvalidSchemeReportValue {
            get {
                return ((int)(this["InvalidSchemeReportValue"]));
            }
            set {
                this["InvalidSchemeReportValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelaySchemeReport {
            get {
                return ((bool)(this["DelaySchemeReport"]));
            }
            set {
                this["DelaySchemeReport"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelaySchemeReportINValue {
            get {
                return ((int)(this["DelaySchemeReportINValue"]));
            }
            set {
                this["DelaySchemeReportINValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelayNonceReportIN {
            get {
                return ((bool)(this["DelayNonceReportIN"]));
            }
            set {
                this["DelayNonceReportIN"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelayNonceReportINValue {
            get {
                return ((int)(this["DelayNonceReportINValue"]));
            }
            set {
                this["DelayNonceReportINValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelayNonceGetIN {
            get {
                return ((bool)(this["DelayNonceGetIN"]));
            }
            set {
                this["DelayNonceGetIN"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelayNonceGetINValue {
            get {
                return ((int)(this["DelayNonceGetINValue"]));
            }
            set {
                this["DelayNonceGetINValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelayKeyVerify {
            get {
                return ((bool)(this["DelayKeyVerify"]));
            }
            set {
                this["DelayKeyVerify"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelayKeyVerifyValue {
            get {
                return ((int)(this["DelayKeyVerifyValue"]));
            }
            set {
                this["DelayKeyVerifyValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DelaySchemeReportASI {
            get {
                return ((bool)(this["DelaySchemeReportASI"]));
            }
            set {
                this["DelaySchemeReportASI"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelaySchemeReportASIValue {
            get {
                return ((int)(this["DelaySchemeReportASIValue"]));
            }
            set {
                this["DelaySchemeReportASIValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] PermanentNKValue {
            get {
                return ((byte[])(this["PermanentNKValue"]));
            }
            set {
                this["PermanentNKValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UsePermanentNK {
            get {
                return ((bool)(this["UsePermanentNK"]));
            }
            set {
                this["UsePermanentNK"] = value;
            }
        }
    }
}
