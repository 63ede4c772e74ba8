using System.Collections.Generic;
using System.Xml;
using TORVORO.OIS;

namespace TORVORO.Helper
{
    /// <summary>
    /// The texts of the plan check's messages, read from Config/Language.xml.
    /// </summary>
    public class LanguageHelper
    {
        private static readonly object syncRoot = new object();
        private static LanguageHelper instance;
        private Dictionary<string, string> _Texts = new Dictionary<string, string>();

        public static LanguageHelper Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new LanguageHelper();
                        instance.Update();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// (Re)loads the texts file.
        /// </summary>
        public void Update()
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            foreach (XmlNode node in XmlHelper.GetXmlNodeList(CommonHelper.GetStartDirectory() + "/Config/Language.xml", "Root"))
            {
                texts[node.Attributes["key"].Value] = node.Attributes["value"].Value;
            }
            _Texts = texts;
        }

        /// <summary>
        /// The text of key; the key itself when the file has none.
        /// </summary>
        public string Text(string key)
        {
            string text;
            return _Texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
