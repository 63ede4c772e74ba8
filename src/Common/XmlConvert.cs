using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TORVORO.Common
{
    /// <summary>
    /// XML text to and from objects: the OIS's ScheduleList and ScheduledActivityRecord, a beam's
    /// ExtendedSetupInterface, the treatment ranges and TempPlan.xml.
    /// </summary>
    public static class XmlConvert
    {
        #region 序列化
        /// <summary>
        /// Serializes an object to XML text, without the default xsi and xsd namespace declarations.
        /// </summary>
        public static string SerializeObject(object obj)
        {
            try
            {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);
                using (StringWriter writer = new StringWriter())
                {
                    new XmlSerializer(obj.GetType()).Serialize(writer, obj, namespaces);
                    return writer.ToString();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deserializes XML text to T. The document's root element is taken as T whatever its name,
        /// so one text can fill types that carry other root names (the treatment and QA ranges).
        /// </summary>
        public static T DeserializeObject<T>(string xml)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    reader.MoveToContent();
                    XmlRootAttribute root = new XmlRootAttribute(reader.LocalName) { Namespace = reader.NamespaceURI };
                    return (T)new XmlSerializer(typeof(T), root).Deserialize(reader);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
