#pragma warning disable 1591

namespace SELNERIO.InControl.Gui.InControlPhoneHomeService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="InControlPhoneHomeService.IInControl")]
    public interface IInControl {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/DoWork", ReplyAction="http://tempuri.org/IInControl/DoWorkResponse")]
        void DoWork();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/getLatestVersion", ReplyAction="http://tempuri.org/IInControl/getLatestVersionResponse")]
        VersionDto getLatestVersion();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/getLatestBetaVersion", ReplyAction="http://tempuri.org/IInControl/getLatestBetaVersionResponse")]
        VersionDto getLatestBetaVersion();

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/getLatestVersionByTag", ReplyAction="http://tempuri.org/IInControl/getLatestVersionByTagResponse")]
        VersionDto getLatestVersionByTag(string tag);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/getLatestVersionByTagRegCode", ReplyAction="http://tempuri.org/IInControl/getLatestVersionByTagRegCodeResponse")]
        VersionDto getLatestVersionByTagRegCode(string tag, System.Guid regCode);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/usageInfo", ReplyAction="http://tempuri.org/IInControl/usageInfoResponse")]
        void usageInfo(string installGuid, string eventInfo);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/errorInfo", ReplyAction="http://tempuri.org/IInControl/errorInfoResponse")]
        void errorInfo(string errorMessage);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/activateLicense", ReplyAction="http://tempuri.org/IInControl/activateLicenseResponse")]
        SELNERIO.Common.LicenseSignature activateLicense(string emailAddress, System.Guid registrationCode);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/registerAccount", ReplyAction="http://tempuri.org/IInControl/registerAccountResponse")]
        SELNERIO.Common.RegistrationResult registerAccount(string emailAddress, string name, string userName, string password);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IInControl/getChannelInformation", ReplyAction="http://tempuri.org/IInControl/getChannelInformationResponse")]
        SELNERIO.Common.HaAccountDto getChannelInformation(string userName, string password);
    }
}
#pragma warning restore 1591
