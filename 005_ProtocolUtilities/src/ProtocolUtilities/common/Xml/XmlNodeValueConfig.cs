/*
 * Names the element, the address attribute and the address prefix that Tools writes. The setters
 * are protected, so each subclass fixes the three names in its constructor. The generic form
 * writes "value" elements with an "addr" attribute prefixed "0x"; the short form writes "v"
 * elements with an "a" attribute and no prefix.
 */
using System;

namespace ProtocolUtilities.common.Xml
{
    public abstract class XmlNodeValueConfig
    {
        public String ValueNode { get; protected set; }
        public String AddrAttribute { get; protected set; }
        public String AddrValuePrefix { get; protected set; }
    }
    
    public class GenericXmlNodeValueConfig : XmlNodeValueConfig
    {
        public GenericXmlNodeValueConfig()
        {
            ValueNode = "value";
            AddrAttribute = "addr";
            AddrValuePrefix = "0x";
        }
    }

    public class ShortXmlNodeValueConfig : XmlNodeValueConfig
    {
        public ShortXmlNodeValueConfig()
        {
            ValueNode = "v";
            AddrAttribute = "a";
            AddrValuePrefix = "";
        }
    }
}
