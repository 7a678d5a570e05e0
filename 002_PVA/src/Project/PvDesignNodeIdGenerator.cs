using System;
using System.Xml;
using KivaCore.Utils;

namespace PVA.Project
{
    /// <summary>
    /// Node ids of strings, combiners and modules. Each node keeps its id in its free attributes,
    /// so it stays the same in the project file; measurements are stored under it.
    /// </summary>
    public static class PvDesignNodeIdGenerator
    {
        public const string NodeIdAttributeName = "nodeId";

        /// <summary>
        /// The node id kept in the attributes, or null when they hold none.
        /// </summary>
        public static string GetStringNodeId(XmlAttribute[] anyAttr)
        {
            return anyAttr.GetAttribute(NodeIdAttributeName);
        }

        /// <summary>
        /// The attributes with a new unique node id when they hold none yet.
        /// </summary>
        public static XmlAttribute[] EnsureNodeId(XmlAttribute[] anyAttr)
        {
            if (GetStringNodeId(anyAttr) != null)
            {
                return anyAttr;
            }
            return anyAttr.GetNewAttributeList(NodeIdAttributeName, Guid.NewGuid().ToString("N"));
        }
    }
}
