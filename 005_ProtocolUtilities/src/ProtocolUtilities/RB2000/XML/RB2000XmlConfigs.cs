/*
 * Two concrete layouts that differ only in which value-node settings they install. Both keep the
 * base class's root name.
 */
namespace ProtocolUtilities.RB2000
{
    using ProtocolUtilities.common.Xml;

    public class RB2000XmlDefaultConfig : RB2000XmlConfig
    {
        public RB2000XmlDefaultConfig()
        {
            ValueNode = new GenericXmlNodeValueConfig();
        }
    }

    public class RB2000XmlShortConfig : RB2000XmlConfig
    {
        public RB2000XmlShortConfig()
        {
            ValueNode = new ShortXmlNodeValueConfig();
        }
    }
}
