using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;

/// <remarks/>
[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[SerializableAttribute()]
[XmlTypeAttribute(AnonymousType=true)]
public enum AgentTypesSelectFeatureOperation
{

    /// <remarks/>
    [XmlEnumAttribute("")]
    Item,

    /// <remarks/>
    AddClassic,

    /// <remarks/>
    RemoveClassic,

    /// <remarks/>
    [XmlEnumAttribute("AddP.GFI")]
    AddPGFI,

    /// <remarks/>
    [XmlEnumAttribute("RemoveP.GFI")]
    RemovePGFI,

    /// <remarks/>
    ForceUninstall
}
