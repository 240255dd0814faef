#pragma warning disable 1591

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://tempuri.org/RunExecutableCommand.xsd")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://tempuri.org/RunExecutableCommand.xsd", IsNullable=false)]
public class PatchManagementVersion {
    
    private string versionField;
    
    private string buildField;
    
    public string Version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
        }
    }
    
    public string Build {
        get {
            return this.buildField;
        }
        set {
            this.buildField = value;
        }
    }
}
