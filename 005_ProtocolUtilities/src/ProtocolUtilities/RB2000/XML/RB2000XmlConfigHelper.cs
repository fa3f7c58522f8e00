/*
 * Returns the first registered layout that accepts the document, and returns the default layout
 * when none of them match.
 */
namespace ProtocolUtilities.RB2000
{
    using System.Xml;

    public static class RB2000XmlConfigHelper
    {
        private const int DefaultConfig = 0;

        public static RB2000XmlConfig DetectConfig(XmlDocument doc)
        {
            foreach (var config in Configs)
            {
                if (config.ConfigMatchDocument(doc))
                    return config;
            }

            // DefaultConfig is index 0, so the default layout must stay first in Configs.
            return Configs[DefaultConfig];
        }

        public static readonly RB2000XmlConfig[] Configs = new RB2000XmlConfig[]
        {
            new RB2000XmlDefaultConfig(),
            new RB2000XmlShortConfig()
        };
    }
}
