using System.Xml.Serialization;

namespace FenbeRex.ZendaNex.NotificationData
{
    /// <summary>
    /// The Windows toast XML: &lt;toast&gt; with its visual binding and action buttons.
    /// </summary>
    [XmlType(AnonymousType = true)]
    [XmlRoot("toast", Namespace = "", IsNullable = false)]
    public partial class toast
    {
        [XmlElement("visual")]
        public toastVisual visual { get; set; }

        [XmlElement("actions")]
        public toastActions actions { get; set; }

        [XmlAttribute("launch")]
        public string launch { get; set; }

        [XmlAttribute("scenario")]
        public string scenario { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public partial class toastVisual
    {
        [XmlElement("binding")]
        public toastVisualBinding binding { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public partial class toastVisualBinding
    {
        [XmlElement("text")]
        public string[] text { get; set; }

        [XmlAttribute("template")]
        public string template { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public partial class toastActions
    {
        [XmlElement("action")]
        public toastActionsAction[] action { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public partial class toastActionsAction
    {
        [XmlAttribute("content")]
        public string content { get; set; }

        [XmlAttribute("arguments")]
        public string arguments { get; set; }

        [XmlAttribute("activationType")]
        public string activationType { get; set; }
    }
}
