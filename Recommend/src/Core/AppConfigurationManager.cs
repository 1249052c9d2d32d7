/*
 * Reads name/value pairs from the AppSettings section of Setup.xml into a dictionary, held by a
 * singleton that is created on first use. The static constructor sets AutoLoad to true, so the
 * first read of Current loads the file unless AutoLoad was set to false beforehand. LoadSetup can
 * be called again to rebuild the dictionary from the file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Resources;
using System.Xml;
using System.Xml.Linq;
using Recommend.Data;
using Microsoft.Phone.Info;

namespace Recommend.Core
{
    /// <summary>
    /// App描述文件管理类
    /// </summary>
    public  class AppConfigurationManager
    {
        //App配置文件
        private const string AppSetupPath = "Setup.xml";

        //默认App信息配置节点
        private const string Root = "AppSetup";

        //默认App版本信息配置节点
        private const string AppSetting = "AppSettings";

        /// <summary>
        /// Stays null until Current is first read, and nothing else assigns it, so the first
        /// instance is kept from then on.
        /// </summary>
        private static AppConfigurationManager _Current = null;

        /// <summary>
        /// App配置项
        /// </summary>
        public Dictionary<string, string> AppSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否自动加载，默认为true
        /// </summary>
        public static bool AutoLoad { get; set; }

        /// <summary>
        /// 当前的配置管理器
        /// </summary>
        public static AppConfigurationManager Current
        {
            get
            {
                if (_Current == null)
                    _Current = new AppConfigurationManager();
                return _Current;
            }
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static AppConfigurationManager()
        {
            AutoLoad = true;
           
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private AppConfigurationManager()
        {
            if (AutoLoad)
                LoadSetup();
        }

        /// <summary>
        /// 加载App配置文件
        /// </summary>
        public void LoadSetup()
        {
            // The dictionary is replaced before parsing starts, so a failed load leaves an empty
            // or partly filled set rather than the earlier values.
            AppSettings = new Dictionary<string, string>();
            try
            {
                XDocument document = XDocument.Load(AppSetupPath);
            
                XElement appSetup = document.Element(Root);

                //加载配置文件中的App版本信息
                LoadAppSettings(appSetup);
            }
            catch (XmlException xe)
            {
                // Only XmlException is wrapped here. A missing file, a missing AppSetup or
                // AppSettings element, or a missing Name or Value attribute raises its own
                // exception unchanged.
                throw new XmlException("App配置文件格式不合法", xe);
            }
        }

        /// <summary>
        /// 加载App版本信息
        /// </summary>
        /// <param name="Xe">配置文档</param>
        private void LoadAppSettings(XElement Xe)
        {
            foreach (XElement element in Xe.Element(AppSetting).Elements())
            {
                // Add throws ArgumentException on a repeated Name, so each setting name may appear
                // only once in the file.
                AppSettings.Add(element.Attribute("Name").Value,
                                element.Attribute("Value").Value);
               
            }

           
        }
    }
}
