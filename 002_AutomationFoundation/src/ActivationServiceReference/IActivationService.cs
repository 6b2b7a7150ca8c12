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
    
    public interface IActivationServiceChannel : Automation.Foundation.ActivationServiceReference.IActivationService, System.ServiceModel.IClientChannel {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ActivationServiceClient : System.ServiceModel.ClientBase<Automation.Foundation.ActivationServiceReference.IActivationService>, Automation.Foundation.ActivationServiceReference.IActivationService {
        
        public ActivationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string GetProductKey(string InfoXML) {
            return base.Channel.GetProductKey(InfoXML);
        }
        
        public string InstallationInfo(string InfoXML) {
            return base.Channel.InstallationInfo(InfoXML);
        }
        
        public string SetupRemoteDB(string UniqueID) {
            return base.Channel.SetupRemoteDB(UniqueID);
        }
    }
}
