/*
 * Describes one XML layout as a fixed root element name plus the value-node settings that each
 * subclass installs. A document is matched to a layout by the name of its first child, and the
 * values are then selected with the path root/value.
 */
namespace ProtocolUtilities.RB2000
{
    using System.Xml;
    using ProtocolUtilities.common.Xml;

    public abstract class RB2000XmlConfig
    {
        public string RootNode { get; private set; }

        public XmlNodeValueConfig ValueNode { get; protected set; }

        public RB2000XmlConfig()
        {
            this.RootNode = "root";
        }

        public bool ConfigMatchDocument(XmlDocument doc)
        {
            XmlNode root = doc.SelectSingleNode(RootNode);
            if (root != null)
            {
                XmlNode child = root.FirstChild;
                if (child != null)
                {
                    // Only the first child is compared, so a document whose first element has any
                    // other name does not match, even if its later elements would.
                    return child.Name.Equals(ValueNode.ValueNode);
                }
            }
        
            return false;
        }
       
        public string GenerateValuePath()
        {
            return string.Format("{0}/{1}", this.RootNode, this.ValueNode.ValueNode);
        }
    }
}
