/*
 * Reads and writes the application's XML configuration and reads startup arguments. ReadConfig
 * returns the text of a named child of the configuration root in AppConfig.xml inside the given
 * folder. SaveConfig writes a server address into the first add element of a config file.
 * IsRunByMessenger copies login settings from the arguments into CONSTANT's static fields when the
 * first argument matches a fixed key.
 */
using Reloader.Model;
using System.Xml;

namespace Reloader.Common
{
   public  abstract class ConfigRead
    {
       /// <summary>
       /// 读取AppConfig.xml配置文件
       /// </summary>
       /// <param name="appPath"></param>
       /// <param name="type"></param>
       /// <returns></returns>
        public static string ReadConfig(string appPath, string type)
       {
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(appPath+ "\\AppConfig.xml");
            
           // Throws if the root or the named child is missing, because SelectSingleNode then
           // returns null.
           return xdoc.SelectSingleNode("configuration").SelectSingleNode(type).InnerText;

        }
       /// <summary>
       /// 修改配置文件
       /// </summary>
       /// <param name="appConfigPath"></param>
       /// <param name="serverPath"></param>
       public static void SaveConfig(string appConfigPath, string serverPath)
       {
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(appConfigPath);
            XmlNodeList xl = xdoc.GetElementsByTagName("add");
            for (int i = 0; i < xl.Count; i++)
            {
                xl[i].Attributes["address"].Value = serverPath;
                // The break means only the first add element changes; a file with no add elements
                // is saved unchanged.
                break;
            }
            xdoc.Save(appConfigPath);
        }

       /// <summary>
       /// 是否是云盘中直接调用启动
       /// </summary>
       /// <param name="parm"></param>
       /// <returns></returns>
        public static bool IsRunByMessenger(object parm)
        {
            string key = "WelriLix";
            var parms = parm as string[];
            if (parms == null || parms.Length == 0)
                return false;
            // A matching key needs at least five arguments: user name, password, server URL, and a
            // mode flag where 1 sets isYnedut and 2 sets isCloudResource.
            if (parms[0] == key)
            {
                CONSTANT.isAutoLogin = true;
                CONSTANT.UserName = parms[1];
                CONSTANT.UserPassWord = parms[2];
                CONSTANT.ServerUrl = parms[3];
                CONSTANT.isYnedut = parms[4] == "1" ? true : false;
                CONSTANT.isCloudResource= parms[4] == "2" ? true : false;
                CONSTANT.IsMessageLogin = true;
                return true;
            }
            return false;
        }

       
    }
}
