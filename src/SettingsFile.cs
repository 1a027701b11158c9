using System;
using System.Collections.Generic;
using System.IO;

namespace PeldeLia
{
    /// <summary>
    /// Name/text pairs held in memory and kept in one XML file, one element per pair under a
    /// Settings root. DrarevexSettings and SoftwareSettings each keep their values in one.
    /// </summary>
    internal class SettingsFile
    {
        public String Path;
        public readonly Dictionary<String, String> Values = new Dictionary<String, String>();

        public void Load(String NewPath)
        {
            Path = NewPath;
            // Clearing first means a missing or unreadable file leaves the store empty rather than
            // holding stale values.
            Values.Clear();
            if (File.Exists(Path))
            {
                try
                {
                    String Xml = HCIO.Load(Path);
                    PeldeLia.Xml.XmlDocument Doc = new PeldeLia.Xml.XmlDocument();
                    Doc.LoadXml(Xml);
                    // Each child element of the root becomes one entry; a repeated element name
                    // throws and, through the catch, stops the load at that point.
                    for (PeldeLia.Xml.XmlNode MyNode = Doc.DocumentElement.FirstChild; MyNode != null; MyNode = MyNode.NextSibling)
                    {
                        Values.Add(MyNode.Name, MyNode.InnerText);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// The folder must exist; throws when the file cannot be written.
        /// </summary>
        public void Save(String NewPath)
        {
            Path = NewPath;
            HCStringBuilder A = new HCStringBuilder();
            A.Append("<Settings>\r\n");
            foreach (KeyValuePair<String, String> MyPair in Values)
            {
                // Keys are written as element names, so a key must be a valid XML name to read
                // back.
                A.Append("\t<" + Tools.AttEncode(MyPair.Key) + ">" + Tools.XmlEncode(MyPair.Value) + "</" + Tools.AttEncode(MyPair.Key) + ">\r\n");
            }
            A.Append("</Settings>\r\n");
            HCIO.Save(Path, A.ToString());
        }
        public String GetString(String Name, String Default)
        {
            if (Values.ContainsKey(Name))
            {
                return Values[Name];
            }
            return Default;
        }
        /// <summary>
        /// A null value removes the entry, so a later GetString returns the given default.
        /// </summary>
        public void SetString(String Name, String Value)
        {
            if (Value == null)
            {
                Values.Remove(Name);
            }
            else
            {
                Values[Name] = Value;
            }
        }
        public Int32 GetInteger(String Name, Int32 Default)
        {
            if (Values.ContainsKey(Name))
            {
                return Tools.ToInt(Values[Name]);
            }
            return Default;
        }
        public Boolean GetBoolean(String Name, Boolean Default)
        {
            if (Values.ContainsKey(Name))
            {
                // Convert.ToBoolean accepts only "True" or "False" text, ignoring case; any other
                // stored text throws.
                return Convert.ToBoolean(Values[Name]);
            }
            return Default;
        }
    }
}
