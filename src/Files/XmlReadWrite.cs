/*
 * Keeps keyed records in an XML file whose location is the plain concatenation of path and
 * filename. Each record is an element whose "Name" attribute is its key, stored under a root
 * element. CreateXmlFile builds a new file, and each other method loads that file into its own new
 * XmlDocument, finds records by tag name and Name value, and in most cases saves the file back, so
 * no state is kept between calls. AddNodeXmlFile calls findNode and DeleteXmlFile to replace an
 * existing record. The "S" methods treat a record's child elements as sub-entries with their own
 * Name attribute, each holding a value in its first child.
 */
using System;
using System.Xml;
using RaldaBex.Common.HttpManager;
namespace RaldaBex.Common.Files
{
    /// <summary>
    /// The class has no fields, so every call works only on the file named by its arguments.
    /// </summary>
    public class XmlReadWrite
    {

        /// <summary>
        /// 创建一个XML文件
        /// </summary>
        /// <param name="rootName">主节点名称</param>
        /// <param name="path">XML文件路径</param>
        /// <param name="filename">XML文件名称</param>
        public void CreateXmlFile(string rootName,String path, string filename)
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlNode xmldecl;
            // Passing an empty standalone argument leaves standalone out of the declaration.
            xmldecl = xmldoc.CreateXmlDeclaration("1.0", "utf-8", "");
            xmldoc.AppendChild(xmldecl);
            //增加主节点
            XmlNode root = xmldoc.CreateElement(rootName);
            xmldoc.AppendChild(root);
            // Only the save is guarded, and a failure is logged but not rethrown, so the caller
            // gets no signal that the file was not written.
            try
            {
                // Overwrites any existing file, and path needs its trailing separator because the
                // two strings are simply joined.
                xmldoc.Save(path + filename);
            }
            catch (Exception e)
            {
                HttpTool.SubmitLog(HttpTool.GetMethodInfo() + e.ToString());
            }
        }
        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="NodeName">节点名称</param>
        /// <param name="key">设置节点属性值</param>
        /// <param name="Nodes">节点</param>
        /// <param name="rootName">主节点名称</param>
        /// <param name="path">XML文件路径</param>
        /// <param name="filename">XML文件名称</param>
        public void AddNodeXmlFile(string NodeName, string key, string[] Nodes, string rootName, string path, string filename)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // Deleting first means a repeated key replaces the earlier record instead of adding a
            // duplicate.
            if (findNode(NodeName, key, path, filename))   //如果存在节点名称
            {
                DeleteXmlFile( NodeName,  key,  "", path,  filename);    //删除后，添加新值
            }
            // The load comes after the delete so that the removed record is not read back from
            // disk.
            xmldoc.Load(path + filename);
            // If no element has the root tag, root is null and the AppendChild call below throws
            // before anything is saved.
            XmlNode root = xmldoc.GetElementsByTagName(rootName).Item(0);   //根节点
            XmlNode node = xmldoc.CreateElement(NodeName);
            XmlAttribute xa = xmldoc.CreateAttribute("Name");
            xa.InnerText = key;
            node.Attributes.Append(xa);
            if (Nodes != null)
            {
                foreach (string str in Nodes)
                {
                    // Each entry is "child|value", so "Port|8080" becomes <Port>8080</Port>.
                    // Segments after the second are ignored, and an entry with no '|' throws.
                    string[] strs = str.Split('|');
                    XmlNode xnode = xmldoc.CreateElement(strs[0]);
                    xnode.InnerText = strs[1];
                    node.AppendChild(xnode);
                }
            }
            root.AppendChild(node);
            xmldoc.Save(path + filename);
        }

        /// <summary>
        /// 添加节点
        /// </summary>
        /// <param name="NodeName">节点名称</param>
        /// <param name="key">设置节点属性值</param>
        /// <param name="Nodes">节点和节点值 name|value </param>
        /// <param name="rootName">主节点名称</param>
        /// <param name="path">XML文件路径</param>
        /// <param name="filename">XML文件名称</param>
        public int AddNodeXmlFileS(string NodeName, string key, string[] Nodes,string ghostname, string rootName, string path, string filename)
        {
            // The paths below set 1, 2 or 3; errors surface as exceptions.
            int reV = 0;//0失败 1 升级成功 2已添加服务器 3添加服务器和游戏
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(path + filename);
            XmlNode root = xmldoc.GetElementsByTagName(rootName).Item(0);   //根节点
            //设置一个对象节点
            XmlNode node = null;
            XmlNodeList nodelist = xmldoc.GetElementsByTagName(NodeName);
            // Nodes[0] is "elementName|subKey" and Nodes[1] is "valueElement|value", so Nodes
            // needs at least two entries.
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlAttribute xmlArName = nodelist.Item(i).Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    node = nodelist.Item(i);
                    string[] serverAttres = Nodes[0].Split('|'); //属性
                    string[] valueAttres = Nodes[1].Split('|');
                    foreach (XmlNode cnode in node.ChildNodes)
                    {
                        // When a sub-entry matches, only its first child's text is replaced; its
                        // data attribute keeps its old value.
                        if (cnode.Attributes["Name"].InnerText == serverAttres[1])
                        {
                            cnode.ChildNodes[0].InnerText = valueAttres[1];
                            xmldoc.Save(path + filename);
                            reV = 1;
                            return reV;
                        }
                    }
                    // The break stops at the first record with the key, even when no sub-entry
                    // matched, so node stays set and the method takes the add-sub-entry path.
                    break;
                }
            }
            if (node != null)
            {
                XmlAttribute xmlAr = xmldoc.CreateAttribute("Name");
                string[] attres = Nodes[0].Split('|');
                // With Nodes {"Server|h1","Res|abc"} and ghostname "g", this builds <Server
                // Name="h1" data="g"><Res>abc</Res></Server>.
                XmlNode scenodes = xmldoc.CreateElement(attres[0]);
                xmlAr.InnerText = attres[1];
                scenodes.Attributes.Append(xmlAr);
                xmlAr = xmldoc.CreateAttribute("data");
                xmlAr.InnerText = ghostname;
                scenodes.Attributes.Append(xmlAr);
                attres = Nodes[1].Split('|');
                XmlNode sceres = xmldoc.CreateElement(attres[0]);
                sceres.InnerText = attres[1];
                scenodes.AppendChild(sceres);
                node.AppendChild(scenodes);
                // node is already in the document, and AppendChild first removes a node from its
                // current parent, so this moves the record to the end of the root.
                root.AppendChild(node);
                reV = 2;
            }
            else
            {
                //添加新的
                XmlNode vsnode = xmldoc.CreateElement(NodeName);
                XmlAttribute xa = xmldoc.CreateAttribute("Name");
                xa.InnerText = key;
                vsnode.Attributes.Append(xa);

                string[] strs = Nodes[0].Split('|');
                XmlNode scenodes = xmldoc.CreateElement(strs[0]);
                xa = xmldoc.CreateAttribute("Name");
                xa.InnerText = strs[1];
                scenodes.Attributes.Append(xa);
                xa = xmldoc.CreateAttribute("data");
                xa.InnerText = ghostname;
                scenodes.Attributes.Append(xa);
                strs = Nodes[1].Split('|');
                XmlNode sceres = xmldoc.CreateElement(strs[0]);
                sceres.InnerText = strs[1];
                scenodes.AppendChild(sceres);
                vsnode.AppendChild(scenodes);
                root.AppendChild(vsnode);
                reV = 3;
                
            }
            xmldoc.Save(path + filename);
            return reV;
        }
        /// <summary>
        /// 修改XML文件信息
        /// </summary>
        /// <param name="NodeName">节点</param>
        /// <param name="key">设置节点属性值</param>
        /// <param name="Nodes">节点和节点值 name|value </param>
        /// <param name="path">XML文件路径</param>
        /// <param name="filename">XML文件名称</param>
        public void WriteXmlFile(string NodeName, string key, string[] Nodes,  string path, string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            // Every record with the key is updated, not just the first.
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute xmlArName = nodeList[i].Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    foreach (string str in Nodes)
                    {
                        string[] strs = str.Split('|');
                        // SelectSingleNode takes the first child element with that name. If none
                        // exists, the next line throws before the save, so the file keeps its old
                        // content.
                        XmlNode nodes1 = nodeList[i].SelectSingleNode(strs[0]);
                        nodes1.InnerText = strs[1];
                    }
                }
            }
            doc.Save(path + filename);
        }
        /// <summary>
        /// 读XML文件
        /// </summary>
        /// <param name="NodeName">节点</param>
        /// <param name="key">设置节点属性值</param>
        /// <param name="Nodes">节点</param>
        /// <param name="path">XML文件路径</param>
        /// <param name="filename">XML文件名称</param>
        public String ReadXmlFile(string NodeName, string key, string Nodes, string path, string filename)
        {

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string data = "";
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            // The loop continues after a match, so the last record with the key wins; "" is
            // returned when none matches.
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute xmlArName = nodeList[i].Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    XmlNode nodes1 = nodeList[i].SelectSingleNode(Nodes);
                    data = nodes1.InnerText;

                }
            }
            // The save writes the file even though this method only reads, so the caller needs
            // write access.
            doc.Save(path + filename);
            return data;
        }
        public bool findNode(string NodeName, string key, string path, string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            for (int i = 0; i < nodeList.Count; i++)
            {
                // Any element with this tag that has no Name attribute makes Attributes["Name"]
                // null and throws here; the other methods share this requirement.
                XmlAttribute xmlArName = nodeList[i].Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 查询两级
        /// </summary>
        /// <param name="NodeName">服务名称</param>
        /// <param name="key">游戏名称</param>
        /// <param name="host">服务器名称</param>
        public string findNodeS(string NodeName, string key, string host, string path, string filename)
        {

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute xmlArName = nodeList.Item(i).Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    // Checks each child of the record by its own Name attribute. A match returns
                    // the text of its first child, for example "abc" for host "h1" in the shape
                    // AddNodeXmlFileS builds.
                    for (int j = 0; j < nodeList.Item(i).ChildNodes.Count; j++)
                    {
                        string cen = nodeList.Item(i).ChildNodes[j].Attributes["Name"].Value;
                        if (cen.Equals(host))
                        {
                            return nodeList.Item(i).ChildNodes[j].ChildNodes[0].InnerText;
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 获取节点名
        /// </summary>
        public XmlNode findNodeN(string NodeName, string key, string path, string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute xmlArName = nodeList.Item(i).Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    // The node belongs to a local document, so changes to it reach the file only
                    // if the caller saves its OwnerDocument.
                    return nodeList.Item(i);

                }
            }
            return null;
        }

        /// <summary>
        /// 读XML文件返回集
        /// </summary>
        /// <param name="NodeName">服务器脚本名称</param>
        public XmlNodeList ReadGrounXmlFile(string NodeName, string path, string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.Load(path + filename);
            // GetElementsByTagName searches all descendants, not only the root's children, and the
            // list stays tied to this document.
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            doc.Save(path + filename);
            return nodeList;
        }
        /// <summary>
        /// 修改指定节点的值
        /// </summary>
        /// <param name="NodeName">服务器脚本名称</param>
        /// <param name="key">search_cell_1</param>
        /// <param name="Nodes">pos</param>
        public void  ModXmlFile(string NodeName, string key, string Nodes,string Datas, string path, string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute xmlArName = nodeList.Item(i).Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    // Sets the named child of every matching record to Datas, and throws if that
                    // child is missing.
                    XmlNode nodes1 = nodeList[i].SelectSingleNode(Nodes);
                    nodes1.InnerText = Datas;
                }


            }
            doc.Save(path + filename);
        }

        public int ReadXmlNodelen(string NodeName, string path, string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            doc.Save(path + filename);
            // Counts elements with this tag at any depth of the document.
            return nodeList.Count;
        }
        /// <summary>
        /// XML文件删除指定节点
        /// </summary>
        /// <param name="key">脚本命名</param>
        /// <param name="Nodes">节点</param>
        public void DeleteXmlFile(string NodeName, string key, string Nodes, string path, string filename)
        {

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute xmlArName = nodeList[i].Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    // An empty Nodes removes the whole record through DocumentElement, so the
                    // record must be a direct child of the root. Otherwise only the named child is
                    // removed.
                    if (Nodes.Equals(""))
                    {
                        doc.DocumentElement.RemoveChild(nodeList[i]);
                        doc.Save(path + filename);
                        // Only the first match is handled. When nothing matches, the method
                        // returns without saving.
                        return;
                    }
                    else
                    {
                        nodeList[i].RemoveChild(nodeList[i].SelectSingleNode(Nodes));
                        doc.Save(path + filename);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 删除指定游戏的服务器
        /// </summary>
        /// <param name="NodeName">服务器脚本名称</param>
        /// <param name="key">脚本命名</param>
        /// <param name="host">主机</param>
        public void DeleteXmlFileS(string NodeName, string key,string host, string path, string filename)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(path + filename);
            XmlNodeList nodeList = doc.GetElementsByTagName(NodeName);
            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlAttribute xmlArName = nodeList[i].Attributes["Name"];
                if (xmlArName.Value == key)
                {
                    // Searches the sub-entries of each record with the key, stopping at the first
                    // whose Name equals host.
                    for (int j = 0; j < nodeList[i].ChildNodes.Count; j++)
                    {
                        String tag = nodeList[i].ChildNodes[j].Attributes["Name"].Value;
                        if (host.Equals(tag))
                        {
                            nodeList[i].RemoveChild(nodeList[i].ChildNodes[j]);
                            doc.Save(path + filename);
                            return;
                        }
                    }

                }
            }
            // Reached only when nothing was removed; the file is saved unchanged.
            doc.Save(path + filename);
        }
    }
}
