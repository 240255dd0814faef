[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
[System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
public class AgentUpdateParameters {
    
    private AgentUpdateParametersDevice[] featuresPackField;
    
    private AgentTypes[] requiredAgentOperationField;
    
    private int uninstallField;
    
    private ReportProgressParameters reportProgressURLField;
    
    private int generatePackStateFileField;
    
    public AgentUpdateParameters() {
        this.generatePackStateFileField = 0;
    }
    
    [System.Xml.Serialization.XmlArrayItemAttribute("Device", IsNullable=false)]
    public AgentUpdateParametersDevice[] FeaturesPack {
        get {
            return this.featuresPackField;
        }
        set {
            this.featuresPackField = value;
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("RequiredAgentOperation")]
    public AgentTypes[] RequiredAgentOperation {
        get {
            return this.requiredAgentOperationField;
        }
        set {
            this.requiredAgentOperationField = value;
        }
    }
    
    public int Uninstall {
        get {
            return this.uninstallField;
        }
        set {
            this.uninstallField = value;
        }
    }
    
    public ReportProgressParameters ReportProgressURL {
        get {
            return this.reportProgressURLField;
        }
        set {
            this.reportProgressURLField = value;
        }
    }
    
    public int GeneratePackStateFile {
        get {
            return this.generatePackStateFileField;
        }
        set {
            this.generatePackStateFileField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ReportProgressParameters {
    
    private string reportURLField;
    
    private string proxyAddressField;
    
    private string proxyPortField;
    
    public string ReportURL {
        get {
            return this.reportURLField;
        }
        set {
            this.reportURLField = value;
        }
    }
    
    public string ProxyAddress {
        get {
            return this.proxyAddressField;
        }
        set {
            this.proxyAddressField = value;
        }
    }
    
    public string ProxyPort {
        get {
            return this.proxyPortField;
        }
        set {
            this.proxyPortField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class AgentTypes {
    
    private AgentTypesSelectFeatureOperation selectFeatureOperationField;
    
    public AgentTypesSelectFeatureOperation SelectFeatureOperation {
        get {
            return this.selectFeatureOperationField;
        }
        set {
            this.selectFeatureOperationField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class AgentUpdateParametersDevice {
    
    private string nameField;
    
    private int enableField;
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute()]
    public int Enable {
        get {
            return this.enableField;
        }
        set {
            this.enableField = value;
        }
    }
}
