/*
 * Reads, checks and writes single values in an XML settings file whose root element has a
 * configured name. Each public call opens the file exclusively through GetFileStream and parses it
 * with GetXmlDoc. It then works on a path relative to that root and closes the stream in a finally
 * block, so no handle is kept between calls.
 */
using System;
using System.IO;
using System.Xml;
using System.Security;
using System.Text;
using CTIServerConfig;

namespace Common
{
	internal class XmlHelper<T>
	{
		private string m_filename = "Cnfg.xml";	//name of config file
        private string m_documentElementName = "Root";

        public XmlHelper(string fileName, string documentElementName)
		{
			m_filename = fileName;
            m_documentElementName = documentElementName;
		}

		/// <summary>
		/// Creates the element if it is missing and stores value.ToString(). An existing element is
		/// overwritten only when isDefault is false and its text differs, so isDefault true seeds a
		/// value without changing one already there. Only XmlException is caught here; any other
		/// exception propagates after the stream is closed.
		/// </summary>
		public void SetValue(string xpath, T value, bool isDefault)
		{
			FileStream fs = GetFileStream();
			try
			{
                System.Xml.XmlDocument doc = null;
                System.Xml.XmlElement mainNode = null;
                GetXmlDoc(fs, ref doc, ref mainNode);

				bool changed = false;

                // For root "Root" and xpath "Db/Port", this gives "Root/Db/Port".
                string fullXpath = m_documentElementName + "/" + xpath;
                XmlNode xNode = doc.SelectSingleNode(fullXpath);
                if (xNode == null)
                {
                    xNode = MakeXPath(doc, fullXpath);
                    xNode.InnerText = value.ToString();
                    changed = true;
                }
                else if(!isDefault)
                {
                    if (xNode.InnerText != value.ToString())
                    {
                        xNode.InnerText = value.ToString();
                        changed = true;
                    }
                }

				if(changed)
				{
                    // Rewinding and truncating first leaves none of a longer previous content
                    // after the new text.
                    fs.Seek(0, SeekOrigin.Begin);
                    fs.SetLength(0);
                    System.Xml.XmlDocument tmpDoc = new System.Xml.XmlDocument();
                    tmpDoc.XmlResolver = null;
                    tmpDoc.LoadXml(doc.InnerXml);
                    System.Xml.XmlTextWriter xtw = new System.Xml.XmlTextWriter(fs, Encoding.ASCII);
                    xtw.Formatting = System.Xml.Formatting.Indented;
                    tmpDoc.Save(xtw);
				}
			}
			catch (System.Xml.XmlException ex)
			{
				Trace.Instance.Error(ex);
			}
			finally
			{
				fs.Close();
			}
		}

        private XmlNode MakeXPath(XmlDocument doc, string xpath)
        {
            return MakeXPath(doc, doc, xpath);
        }

        /// <summary>
        /// Takes the first segment, reuses a child of that name or appends a new one, then recurses
        /// on the rest, and returns the last node once the path is empty. In a document holding
        /// only Root, "Root/Db/Port" finds Root, appends Db and Port, and returns Port.
        /// </summary>
        private XmlNode MakeXPath(XmlDocument doc, XmlNode parent, string xpath)
        {
            string[] nodes = xpath.Trim(new char[] { '/' }).Split(new char[] { '/' });
            // This is checked on the original string, so the split result goes unused when the
            // path is empty.
            if (xpath == String.Empty)
            {
                return parent;
            }

            string name = nodes[0];
            XmlNode node = parent.SelectSingleNode(name);
            if (node == null)
            {
                node = parent.AppendChild(doc.CreateElement(name));
            }

            string[] newNodes = new string[nodes.Length - 1];
            Array.Copy(nodes, 1, newNodes, 0, newNodes.Length);
            string newPath = string.Join("/", newNodes);
            return MakeXPath(doc, node, newPath);
        }

        /// <summary>
        /// (xpath)don't start with '/' (start from child element)
        /// </summary>
        /// <param name="xpath"></param>
        public bool Exists(string xpath)
        {
            // Returns false when the node is missing or the XML fails to parse; returning inside
            // try still runs the finally that closes the stream.
            FileStream fs = GetFileStream();
            try
            {
                System.Xml.XmlDocument doc = null;
                System.Xml.XmlElement mainNode = null;
                GetXmlDoc(fs, ref doc, ref mainNode);

                return doc.SelectSingleNode(m_documentElementName + "/" + xpath) != null;
            }
            catch (System.Xml.XmlException ex)
            {
                Trace.Instance.Error(ex);
            }
            finally
            {
                fs.Close();
            }
            return false;
        }

		/// <summary>
		/// Any failure, including a missing node or text that Convert.ChangeType cannot turn into
		/// T, is replaced by one logged exception naming the key and file. Callers therefore never
		/// get a default value back.
		/// </summary>
		public T GetValue(string xpath)
		{
			string exMessage = "";
			FileStream fs = GetFileStream();
			try
			{
                System.Xml.XmlDocument doc = null;
                System.Xml.XmlElement mainNode = null;
                GetXmlDoc(fs, ref doc, ref mainNode);

                XmlNode xNode = doc.SelectSingleNode(m_documentElementName + "/" + xpath);
                if (xNode != null)
                {
                    return (T)Convert.ChangeType(xNode.InnerText, typeof(T));
                }
                else
                {
                    throw new Exception("XMLNode doesn't exist:" + xpath);
                }
			}
			catch (Exception ex)
			{
				exMessage = ex.Message;
			}
			finally
			{
				fs.Close();
			}

			string message = String.Format("{0}\nKey:{1}\nFile:{2}\n\nPlease edit file manually and restart application", exMessage, xpath, m_filename);

			Trace.Instance.Error(message);
			throw new Exception(message);
		}

        /// <summary>
        /// A parse error, an empty file just created by OpenOrCreate, or a root with another name
        /// all land in the bare catch. That catch substitutes a fresh document with only an empty
        /// root, which a later SetValue writes over the old content.
        /// </summary>
        private void GetXmlDoc(FileStream fs, ref System.Xml.XmlDocument doc, ref System.Xml.XmlElement mainNode)
		{
			doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;
			mainNode = null;
			try
			{
                doc.Load(fs);
				mainNode = doc.DocumentElement;
				if(mainNode.Name != m_documentElementName)
				{
					string message = "Document element is not " + m_documentElementName;
					Trace.Instance.Error(message);
					throw new Exception(message);
				}
			}
			catch 
			{
				doc = new System.Xml.XmlDocument();
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                mainNode = doc.CreateElement(m_documentElementName);
				doc.AppendChild(mainNode);
			}
		}

		/// <summary>
		/// Opens the file with no sharing. An IOException is retried at once, without delay, until
		/// the twenty-first failure, which is logged and rethrown; any other exception is logged
		/// and thrown again.
		/// </summary>
		private FileStream GetFileStream()
		{
			int count = 0;
			while(true)
			{
				try
				{
                    FileStream fs = new FileStream(m_filename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
					return fs;
				}
				catch (IOException)
				{
					count++;
					if(count > 20)
					{
						string message = String.Format("Unable to access file {0} because it is used by another process", m_filename);
						Trace.Instance.Error(message);
						throw;
					}
					continue;
				}
				catch (Exception ex)
				{
					string message = ex.Message;
					Trace.Instance.Error(message);
					throw ex;
				}
			}
		}

    }
}
