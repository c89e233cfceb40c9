namespace RalveDex.Revit.SmartBrowser.ProductVersionServiceReference {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.vendor.example/Tools4Revit/WebServices/SoftwareInformation")]
    public partial class GetLatestBuildVersionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string PackageId;
        
        public GetLatestBuildVersionRequestBody() {
        }
        
        public GetLatestBuildVersionRequestBody(string PackageId) {
            this.PackageId = PackageId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.vendor.example/Tools4Revit/WebServices/SoftwareInformation")]
    public partial class GetLatestBuildVersionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string GetLatestBuildVersionResult;
        
        public GetLatestBuildVersionResponseBody() {
        }
        
        public GetLatestBuildVersionResponseBody(string GetLatestBuildVersionResult) {
            this.GetLatestBuildVersionResult = GetLatestBuildVersionResult;
        }
    }
}
