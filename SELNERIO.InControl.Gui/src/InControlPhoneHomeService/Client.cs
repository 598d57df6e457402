namespace SELNERIO.InControl.Gui.InControlPhoneHomeService {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="VersionDto", Namespace="http://schemas.datacontract.org/2004/07/SELNERIO.ZWave.Data.DTO")]
    public partial class VersionDto : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool availableForDownloadField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string downloadUrlField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string versionDescriptionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int versionIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string versionNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string versionStringField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool availableForDownload {
            get {
                return this.availableForDownloadField;
            }
            set {
                if ((this.availableForDownloadField.Equals(value) != true)) {
                    this.availableForDownloadField = value;
                    this.RaisePropertyChanged("availableForDownload");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string downloadUrl {
            get {
                return this.downloadUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.downloadUrlField, value) != true)) {
                    this.downloadUrlField = value;
                    this.RaisePropertyChanged("downloadUrl");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string versionDescription {
            get {
                return this.versionDescriptionField;
            }
            set {
                if ((object.ReferenceEquals(this.versionDescriptionField, value) != true)) {
                    this.versionDescriptionField = value;
                    this.RaisePropertyChanged("versionDescription");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int versionId {
            get {
                return this.versionIdField;
            }
            set {
                if ((this.versionIdField.Equals(value) != true)) {
                    this.versionIdField = value;
                    this.RaisePropertyChanged("versionId");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string versionName {
            get {
                return this.versionNameField;
            }
            set {
                if ((object.ReferenceEquals(this.versionNameField, value) != true)) {
                    this.versionNameField = value;
                    this.RaisePropertyChanged("versionName");
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string versionString {
            get {
                return this.versionStringField;
            }
            set {
                if ((object.ReferenceEquals(this.versionStringField, value) != true)) {
                    this.versionStringField = value;
                    this.RaisePropertyChanged("versionString");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace SELNERIO.InControl.Gui.InControlPhoneHomeService {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class InControlClient : System.ServiceModel.ClientBase<SELNERIO.InControl.Gui.InControlPhoneHomeService.IInControl>, SELNERIO.InControl.Gui.InControlPhoneHomeService.IInControl {
        
        public InControlClient() {
        }
        
        public InControlClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public InControlClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InControlClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public InControlClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void DoWork() {
            base.Channel.DoWork();
        }
        
        public SELNERIO.InControl.Gui.InControlPhoneHomeService.VersionDto getLatestVersion() {
            return base.Channel.getLatestVersion();
        }
        
        public SELNERIO.InControl.Gui.InControlPhoneHomeService.VersionDto getLatestBetaVersion() {
            return base.Channel.getLatestBetaVersion();
        }
        
        public SELNERIO.InControl.Gui.InControlPhoneHomeService.VersionDto getLatestVersionByTag(string tag) {
            return base.Channel.getLatestVersionByTag(tag);
        }
        
        public SELNERIO.InControl.Gui.InControlPhoneHomeService.VersionDto getLatestVersionByTagRegCode(string tag, System.Guid regCode) {
            return base.Channel.getLatestVersionByTagRegCode(tag, regCode);
        }
        
        public void usageInfo(string installGuid, string eventInfo) {
            base.Channel.usageInfo(installGuid, eventInfo);
        }
        
        public void errorInfo(string errorMessage) {
            base.Channel.errorInfo(errorMessage);
        }

        public SELNERIO.Common.LicenseSignature activateLicense(string emailAddress, System.Guid registrationCode) {
            return base.Channel.activateLicense(emailAddress, registrationCode);
        }

        public SELNERIO.Common.RegistrationResult registerAccount(string emailAddress, string name, string userName, string password) {
            return base.Channel.registerAccount(emailAddress, name, userName, password);
        }

        public SELNERIO.Common.HaAccountDto getChannelInformation(string userName, string password) {
            return base.Channel.getChannelInformation(userName, password);
        }
    }
}
