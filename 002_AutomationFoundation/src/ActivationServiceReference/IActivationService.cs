namespace Automation.Foundation.ActivationServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ActivationServiceReference.IActivationService")]
    public interface IActivationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActivationService/GetProductKey", ReplyAction="http://tempuri.org/IActivationService/GetProductKeyResponse")]
        string GetProductKey(string InfoXML);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActivationService/InstallationInfo", ReplyAction="http://tempuri.org/IActivationService/InstallationInfoResponse")]
        string InstallationInfo(string InfoXML);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IActivationService/SetupRemoteDB", ReplyAction="http://tempuri.org/IActivationService/SetupRemoteDBResponse")]
        string SetupRemoteDB(string UniqueID);
    }
}
