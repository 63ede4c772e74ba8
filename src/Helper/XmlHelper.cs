using System;
using System.Xml;

namespace TORVORO.Helper
{
    /// <summary>
    /// Reads the key/value settings files under Config/ and serializes TempPlan.xml.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// The element children of the root element named rootName, each a setting with key and
        /// value attributes.
        /// </summary>
        public static XmlNodeList GetXmlNodeList(string file, string rootName)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(file);
                return document.SelectNodes("/" + rootName + "/*");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// See TORVORO.Common.XmlConvert.SerializeObject.
        /// </summary>
        public static string SerializeObject(object obj)
        {
            return TORVORO.Common.XmlConvert.SerializeObject(obj);
        }

        /// <summary>
        /// See TORVORO.Common.XmlConvert.DeserializeObject.
        /// </summary>
        public static T DeserializeObject<T>(string xml)
        {
            return TORVORO.Common.XmlConvert.DeserializeObject<T>(xml);
        }
    }
}
