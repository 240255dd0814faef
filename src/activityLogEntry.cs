#pragma warning disable 1591

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://telvero.com/server/conf/activityLogEntry")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://telvero.com/server/conf/activityLogEntry", IsNullable=false)]
public class activityLogEntry {
    
    private int protocolVersionField;
    
    private string accountIdField;
    
    private string assetIdField;
    
    private string typeField;
    
    private string descriptionField;
    
    public int ProtocolVersion {
        get {
            return this.protocolVersionField;
        }
        set {
            this.protocolVersionField = value;
        }
    }
    
    public string AccountId {
        get {
            return this.accountIdField;
        }
        set {
            this.accountIdField = value;
        }
    }
    
    public string AssetId {
        get {
            return this.assetIdField;
        }
        set {
            this.assetIdField = value;
        }
    }
    
    public string Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
        }
    }
    
    public string Description {
        get {
            return this.descriptionField;
        }
        set {
            this.descriptionField = value;
        }
    }
}
