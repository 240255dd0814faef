#pragma warning disable 1591

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
public class FeaturePackStateFeaturePack {
    
    private string nameField;
    
    private int enableField;
    
    private bool enableFieldSpecified;
    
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
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool EnableSpecified {
        get {
            return this.enableFieldSpecified;
        }
        set {
            this.enableFieldSpecified = value;
        }
    }
}
