/*
 * Stores typed settings in an XML file under per-module tag prefixes. Configuration adds its
 * module prefix to each tag and forwards every Init, Get, Set and Exists call to the single
 * ConfigurationBase instance, which opens a new XmlHelper on the configured file and root for that
 * one call. XmlValue<T> objects, created through AddXmlValue, write their default through Init
 * when built and then read or write the file on every Value access. Because ConfigurationBase is
 * shared, the path and root set by the latest Configuration constructor or SetPath apply to every
 * module. VerifyFileValues reads back each registered value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Common
{
    internal class Configuration : IXmlType<int>, IXmlType<string>, IXmlType<double>, IXmlType<bool>
    {
        string m_modulePrefix; // e.g.: LogViewer/
        /// <summary>
        /// Every XmlValue created through AddXmlValue on this instance, walked by VerifyFileValues.
        /// </summary>
        List<XmlBaseValue> m_listOfXmlValue = new List<XmlBaseValue>();

        /// <summary>
        /// Re-initialises the shared ConfigurationBase. With applicationName "Monitor" and the
        /// default extension, the file becomes Monitor.conf in the application base directory and
        /// the XML root becomes Monitor. A later Configuration with another applicationName moves
        /// all existing instances to its file.
        /// </summary>
        public Configuration(string applicationName, string moduleName, string extension = ".conf") 
        {
            // Module "LogViewer" with tag "Port" addresses "LogViewer/Port" in the file.
            m_modulePrefix = moduleName + "/";
            ConfigurationBase.Instance.Initialise(applicationName, applicationName + extension);
        }
        /// <summary>
        /// Overrides the path chosen by the constructor for the shared instance, and so for every
        /// Configuration; the root name stays unchanged.
        /// </summary>
        public void SetPath(string fileName)
        {
            ConfigurationBase.Instance.SetPath(fileName);
        }
        /// <summary>
        /// The new value is bound to c for its reads and writes but listed in this instance for
        /// VerifyFileValues. Constructing it already writes defValue through c.Init, so the file
        /// path must be set before this call.
        /// </summary>
        public XmlValue<T> AddXmlValue<T>(Configuration c, string tag, T defValue)
        {
            XmlValue<T> xmlvalue = new XmlValue<T>(c, tag, defValue);
            m_listOfXmlValue.Add(xmlvalue);
            return xmlvalue;
        }
        //int
        #region IXmlType<int> Members

        public void Init(string tag, int defValue)
        {
            // Init uses the same prefix as Get and Set, so a default and later reads address the
            // same element.
            ConfigurationBase.Instance.Init(m_modulePrefix + tag, defValue);
        }

        public void Get(string tag, out int value)
        {
            ConfigurationBase.Instance.Get(m_modulePrefix + tag, out value);
        }

        public void Set(string tag, int value)
        {
            ConfigurationBase.Instance.Set(m_modulePrefix + tag, value);
        }

        #endregion

        #region IXmlType<double> Members

        public void Init(string tag, double defValue)
        {
            ConfigurationBase.Instance.Init(m_modulePrefix + tag, defValue);
        }

        public void Get(string tag, out double value)
        {
            ConfigurationBase.Instance.Get(m_modulePrefix + tag, out value);
        }

        public void Set(string tag, double value)
        {
            ConfigurationBase.Instance.Set(m_modulePrefix + tag, value);
        }

        #endregion

        #region IXmlType<string> Members

        public void Init(string tag, string defValue)
        {
            ConfigurationBase.Instance.Init(m_modulePrefix + tag, defValue);
        }

        public void Get(string tag, out string value)
        {
            ConfigurationBase.Instance.Get(m_modulePrefix + tag, out value);
        }

        public void Set(string tag, string value)
        {
            ConfigurationBase.Instance.Set(m_modulePrefix + tag, value);
        }

        /// <summary>
        /// Checks the prefixed tag through an XmlHelper&lt;string&gt;, whatever type the stored
        /// value has.
        /// </summary>
        public bool Exists(string tag)
        {
            return ConfigurationBase.Instance.Exists(m_modulePrefix + tag);
        }

        #endregion
        #region IXmlType<bool> Members

        public void Init(string tag, bool defValue)
        {
            ConfigurationBase.Instance.Init(m_modulePrefix + tag, defValue);
        }

        public void Get(string tag, out bool value)
        {
            ConfigurationBase.Instance.Get(m_modulePrefix + tag, out value);
        }

        public void Set(string tag, bool value)
        {
            ConfigurationBase.Instance.Set(m_modulePrefix + tag, value);
        }

        #endregion

        /// <summary>
        /// Reads each registered value once and discards it, so whatever the read path does with a
        /// missing or unconvertible stored value happens here rather than at first use.
        /// </summary>
        internal void VerifyFileValues()
        {
            foreach (XmlBaseValue baseValue in m_listOfXmlValue)
            {
                baseValue.VerifyStoredData();
            }
        }
    }

    internal class ConfigurationBase : IXmlType<int>, IXmlType<string>, IXmlType<double>, IXmlType<bool>
    {
        /// <summary>
        /// This name and the root below are used until Initialise replaces them.
        /// </summary>
        private string m_fileName = "App.conf";
        private string m_xmlRoot = "Root";
        /// <summary>
        /// Null until Initialise or SetPath runs; GetConfigFile returns it unchanged, and every
        /// helper is built from it.
        /// </summary>
        private string m_XMLFilePath;

        public void Initialise(string masterApplicationName, string fileName)
        {
            m_xmlRoot = masterApplicationName;
            m_fileName = fileName;
            // Resolved against the application base directory rather than the working directory,
            // so the location does not depend on where the process was started.
            m_XMLFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_fileName);
        }

        public void SetPath(string fileName)
        {
            // Used as given, without combining it with the base directory as Initialise does.
            m_XMLFilePath = fileName;
        }

        public string GetConfigFile()
        {
            return m_XMLFilePath;
        }

        /// <summary>
        /// Created by the static initializer, so every Configuration in the process shares this one
        /// path and root.
        /// </summary>
        private static readonly ConfigurationBase g_instance = new ConfigurationBase();

        public static ConfigurationBase Instance { get { return g_instance; } }

        private ConfigurationBase()
        {
        }

        #region IXmlType<int> Members
        
        /// <summary>
        /// Each call builds a fresh XmlHelper for the current path and root, so a path change
        /// applies from the next call and nothing is cached between calls. Init passes true as
        /// SetValue's last argument, where Set passes false.
        /// </summary>
        public void Init(string tag, int defValue)
        {            
            XmlHelper<int> helper = new XmlHelper<int>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, defValue, true);
        }

        public void Get(string tag, out int value)
        {
            XmlHelper<int> helper = new XmlHelper<int>(GetConfigFile(), m_xmlRoot);
            value = helper.GetValue(tag);
        }

        public void Set(string tag, int value)
        {
            XmlHelper<int> helper = new XmlHelper<int>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, value, false);
        }

        #endregion

        #region IXmlType<string> Members

        public void Init(string tag, string defValue)
        {
            XmlHelper<string> helper = new XmlHelper<string>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, defValue, true);
        }

        public bool Exists(string tag)
        {
            XmlHelper<string> helper = new XmlHelper<string>(GetConfigFile(), m_xmlRoot);
            return helper.Exists(tag);
        }

        public void Get(string tag, out string value)
        {
            XmlHelper<string> helper = new XmlHelper<string>(GetConfigFile(), m_xmlRoot);
            value = helper.GetValue(tag);
        }

        public void Set(string tag, string value)
        {
            XmlHelper<string> helper = new XmlHelper<string>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, value, false);
        }

        #endregion

        #region IXmlType<double> Members

        public void Init(string tag, double defValue)
        {
            XmlHelper<double> helper = new XmlHelper<double>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, defValue, true);
        }

        public void Get(string tag, out double value)
        {
            XmlHelper<double> helper = new XmlHelper<double>(GetConfigFile(), m_xmlRoot);
            value = helper.GetValue(tag);
        }

        public void Set(string tag, double value)
        {
            XmlHelper<double> helper = new XmlHelper<double>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, value, false);
        }

        #endregion
        #region IXmlType<bool> Members

        public void Init(string tag, bool defValue)
        {

            XmlHelper<bool> helper = new XmlHelper<bool>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, defValue, true);
        }

        public void Get(string tag, out bool value)
        {
            XmlHelper<bool> helper = new XmlHelper<bool>(GetConfigFile(), m_xmlRoot);
            value = helper.GetValue(tag);
        }

        public void Set(string tag, bool value)
        {
            XmlHelper<bool> helper = new XmlHelper<bool>(GetConfigFile(), m_xmlRoot);
            helper.SetValue(tag, value, false);
        }

        #endregion
    }
    
    
    /// <summary>
    /// Lets Configuration hold XmlValue&lt;T&gt; of different T in one list and verify them without
    /// knowing T.
    /// </summary>
    internal abstract class XmlBaseValue
    {
        protected XmlBaseValue()
        {
        }
        internal abstract void VerifyStoredData();
    }
    /// <summary>
    /// Typed handle to one prefixed tag. Only int, bool, string and double are handled; any other T
    /// is logged through Trace and rejected with an exception.
    /// </summary>
    internal class XmlValue<T> : XmlBaseValue
    {
        Configuration m_configuration;
        string m_tag;
        public XmlValue(Configuration c, string tag, T defValue)
        {
            m_configuration = c;
            m_tag = tag;
            
            // typeof(T) picks the matching Init overload; Convert.ChangeType only restates
            // defValue as that type, since T already equals it.
            Type t = typeof(T);
            // match base types
            if (t == typeof(int))
            {
                int typedValue = (int)Convert.ChangeType(defValue, typeof(int));
                m_configuration.Init(m_tag, typedValue);
            }
            else if (t == typeof(bool))
            {
                bool typedValue = (bool)Convert.ChangeType(defValue, typeof(bool));
                m_configuration.Init(m_tag, typedValue);
            }
            else if (t == typeof(string))
            {
                string typedValue = (string)Convert.ChangeType(defValue, typeof(string));
                m_configuration.Init(m_tag, typedValue);
            }
            else if (t == typeof(double))
            {
                double typedValue = (double)Convert.ChangeType(defValue, typeof(double));
                m_configuration.Init(m_tag, typedValue);
                
            }
            else
            {
                // Thrown from the constructor, so no handle exists for an unsupported type such as
                // XmlValue<long>, and AddXmlValue never adds one to its list.
                string msg = "unimplemented type:" + t;
                Trace.Instance.Error(msg);
                throw new Exception(msg);
            }
        }

        public T Value
        {
            // Every read goes to the file through Get; Convert.ChangeType turns the concrete value
            // back into T.
            get
            {
                Type t = typeof(T);
                // match base types
                if (t == typeof(int))
                {
                    int typedValue;
                    m_configuration.Get(m_tag, out typedValue);
                    return (T)Convert.ChangeType(typedValue, typeof(T));
                }
                else if (t == typeof(bool))
                {
                    bool typedValue;
                    m_configuration.Get(m_tag, out typedValue);
                    return (T)Convert.ChangeType(typedValue, typeof(T));
                }
                else if (t == typeof(string))
                {
                    string typedValue;
                    m_configuration.Get(m_tag, out typedValue);
                    return (T)Convert.ChangeType(typedValue, typeof(T));
                }
                else if (t == typeof(double))
                {
                    double typedValue;
                    m_configuration.Get(m_tag, out typedValue);
                    return (T)Convert.ChangeType(typedValue, typeof(T));
                }
                else
                {
                    string msg = "unimplemented type:" + t;
                    Trace.Instance.Error(msg);
                    throw new Exception(msg);
                }
            }
            // Each assignment writes through to the file at once; setting two values performs two
            // separate Set calls.
            set
            {
                Type t = typeof(T);
                // match base types
                if (t == typeof(int))
                {
                    int typedValue = (int)Convert.ChangeType(value, typeof(int));
                    m_configuration.Set(m_tag, typedValue);
                }
                else if (t == typeof(bool))
                {
                    bool typedValue = (bool)Convert.ChangeType(value, typeof(bool));
                    m_configuration.Set(m_tag, typedValue);
                }
                else if (t == typeof(string))
                {
                    string typedValue = (string)Convert.ChangeType(value, typeof(string));
                    m_configuration.Set(m_tag, typedValue);
                }
                else if (t == typeof(double))
                {
                    double typedValue = (double)Convert.ChangeType(value, typeof(double));
                    m_configuration.Set(m_tag, typedValue);
                }
                else
                {
                    string msg = "unimplemented type:" + t;
                    Trace.Instance.Error(msg);
                    throw new Exception(msg);
                }
            }
        }

        /// <summary>
        /// The result is unused; only the read itself matters.
        /// </summary>
        internal override void VerifyStoredData()
        {
            T tempValue = this.Value;
        }
    }
}
