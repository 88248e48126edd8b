/*
 * Stores and reads a flat list of named string values in a two-level XML file: a root element
 * holding one child element, whose sub-elements are named by names and carry the matching values.
 * XmlCreate writes a new file. XmlRead and XmlWrite find entries by the same root, child and name
 * strings, so all three must agree on them. Errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Lanlalor.Tools
{
    /// <summary>
    /// XML读取和写入类
    /// </summary>
    public static class XmlReadAndWrite
    {
        /// <summary>
        /// Xml节点创建
        /// </summary>
        public static void XmlCreate(string path, string rNode, string cNodes, List<string> names, List<string> values)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                XmlDeclaration declaration = document.CreateXmlDeclaration("1.0", "UTF-8", null);
                document.AppendChild(declaration);
                XmlNode rootNode = document.CreateElement(rNode);
                document.AppendChild(rootNode);
                XmlNode root = document.SelectSingleNode(rNode);
                XmlNode childNode1 = document.CreateElement(cNodes);
                for (int i = 0; i < names.Count; i++)
                {
                    // names and values are paired by index, so values needs at least names.Count
                    // items, and each name must be a valid XML element name.
                    XmlElement node = document.CreateElement(names[i]);
                    node.InnerText = values[i];
                    childNode1.AppendChild(node);
                }
                root.AppendChild(childNode1);
                // Save replaces any existing file at path.
                document.Save(path);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 读取Xml
        /// </summary>
        public static List<string> XmlRead(string path, string rNode, string cNode, List<string> names)
        {
            XmlDocument document = new XmlDocument();
            var values = new List<string>(names.Count);
            try
            {
                document.Load(path);
                // SelectSingleNode returns null when a node is missing, so an absent root, child
                // or name surfaces as an exception here or in the loop.
                XmlNode node = document.SelectSingleNode(rNode).SelectSingleNode(cNode);
                foreach (var item in names)
                {
                    var root = node.SelectSingleNode(item);
                    values.Add(root.InnerText);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return values;
        }
        /// <summary>
        /// Xml写入
        /// </summary>
        public static void XmlWrite(string path, string rNode, string cNode, List<string> names, List<string> values)
        {
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.Load(path);
                XmlNode xmlRead = xmlDocument.SelectSingleNode(rNode).SelectSingleNode(cNode);
                for (int i = 0; i < names.Count; i++)
                {
                    xmlRead.SelectSingleNode(names[i]).InnerText = values[i];
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs even when a lookup in the loop throws, so values assigned before that point
                // are still written back.
                xmlDocument.Save(path);
            }
        }
    }
}
