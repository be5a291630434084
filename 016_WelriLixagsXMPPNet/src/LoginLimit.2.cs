/*
 * Gathers machine and network values that the server uses to restrict logins, and reads error text
 * from authentication failures. GetLoginLimitDict calls its helpers in a fixed order: limit type,
 * MAC address through WMI, the host's first IPv4 address, then the public address from an HTTP
 * service. Each helper catches its own exceptions and returns a fallback string, so the dictionary
 * always holds all four keys. Elapsed times are written to the log.
 */
using System.Management;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using WelriLix.Common.Http;
using WelriLix.Common;
using agsXMPP.Xml.Dom;
using agsXMPP.protocol.sasl;
using WelriLix.PlainObject.MvcModel;
using Newtonsoft.Json.Linq;
namespace WelriLix.agsXMPPNet
{
	class LoginLimit
	{
		/// <summary>
		/// 获取服务器限制登录的参数
		/// </summary>
		/// <returns>type-限制的类型 mac-客户端MAC地址 localip-客户端内网IP</returns>
		public Dictionary<string, string> GetLoginLimitDict()
		{
			// The total time includes the blocking HTTP request, which usually dominates.
			Stopwatch stWatch = new Stopwatch();
			stWatch.Start();
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("type", GetLimitType());
			dict.Add("mac", GetMacAddress());
			dict.Add("localip", GetLocalIPAddress());
			// "reqip" holds the public address and is an empty string when the lookup fails.
			dict.Add("reqip", GetInternetIpAddressNew());
			stWatch.Stop();
			LogHelper.WriteLog(GetType(), "获取登录限制参数花费时间：" + stWatch.Elapsed.TotalSeconds);
			return dict;
		}

		/// <summary>
		/// 获取登录限制的方式：none-不进行限制，ip－只进行ip限制，mac-只进行mac限制，both同时限制IP和Mac地址
		/// </summary>
		/// <returns></returns>
		private string GetLimitType()
		{
			// Returns a fixed value, independent of the machine or any setting.
			return "2";
		}

		/// <summary>
		/// 获取Mac地址
		/// </summary>
		/// <returns></returns>
		private String GetMacAddress()
		{
			Stopwatch stWatch = new Stopwatch();
			stWatch.Start();
			try
			{
				string mac = "";
				// Queries WMI adapter configurations; the first adapter with IPEnabled set, in the
				// order WMI returns them, supplies the MAC.
				ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
				ManagementObjectCollection moc = mc.GetInstances();
				foreach (ManagementObject mo in moc)
				{
					if ((bool)mo["IPEnabled"] == true)
					{
						mac = mo["MacAddress"].ToString();
						break;
					}
				}
				moc = null;
				mc = null;
				// An empty string means no IP-enabled adapter was found, while "unknow" means the
				// query threw.
				return mac;
			}
			catch (Exception ex)
			{
				LogHelper.WriteLog(GetType(), "获取本机MAC地址失败" + ex.ToString());
				return "unknow";
			}
			finally
			{
				stWatch.Stop();
				LogHelper.WriteLog(GetType(), "获取Mac地址花费时间：" + stWatch.Elapsed.TotalSeconds);
			}
		}

		/// <summary>
		/// 获取本地IP地址
		/// </summary>
		/// <returns></returns>
		private string GetLocalIPAddress()
		{
			try
			{
				// Takes the first IPv4 address of the host; if there is none, address is null,
				// ToString throws, and the catch returns "unknow".
				IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());
				IPAddress address = addresses.FirstOrDefault(m => m.AddressFamily == AddressFamily.InterNetwork);
				string ipAddress = address.ToString();
				return ipAddress;
			}
			catch (Exception ex)
			{
				LogHelper.WriteLog(GetType(), "获取本机ip失败" + ex.ToString());
				return "unknow";
			}
		}

		/// <summary>
		/// 获取公网的IP地址
		/// </summary>
		/// <returns></returns>
		private string GetInternetIpAddress()
		{
			Stopwatch stWatch = new Stopwatch();
			stWatch.Start();
			try
			{
				Uri uri = new Uri("http://www.ip138.com");
				HttpWebRequest cltReq = (HttpWebRequest)WebRequest.Create(uri);
				cltReq.Method = "get";
				string strReturn = null;

				using (WebResponse svrResp = cltReq.GetResponse())
				{
					strReturn = HttpHelper.ReadStringResponse(svrResp);
				}

				LogHelper.WriteLog(GetType(), "获取公网地址花费时间：" + stWatch.Elapsed.TotalSeconds);

				char[] chTrim = new char[] { '[', ']' };
				Match match = Regex.Match(strReturn, @"\[(?<IP>[0-9\.]*)\]");
				string strIPAddress = match.Value.Trim(chTrim);
				return strIPAddress;
			}
			catch (Exception ex)
			{
				LogHelper.WriteLog(GetType(), "获取公网ip失败" + ex.ToString());
				return "";
			}
			finally
			{
				stWatch.Stop();
				LogHelper.WriteLog(GetType(), "获取公网地址花费时间：" + stWatch.Elapsed.TotalSeconds);
			}
		}

		private string GetInternetIpAddressNew()
		{
			Stopwatch stWatch = new Stopwatch();
			stWatch.Start();
			try
			{
				// Time is logged once after the request and again in finally, so each call writes
				// two timing lines.
				string result = HttpHelper.HttpGet("http://ip.chinaz.com/getip.aspx");
				LogHelper.WriteLog(GetType(), "获取公网地址花费时间：" + stWatch.Elapsed.TotalSeconds);
				
				JObject jObject=JObject.Parse(result);

				// A missing "ip" property makes the indexer return null and ToString throw, and a
				// non-JSON body makes Parse throw; both cases return "".
				string ipAddress = jObject["ip"].ToString();
				
				return ipAddress;
			}
			catch (Exception ex)
			{
				LogHelper.WriteLog(GetType(), "获取公网ip失败" + ex.ToString());
				return "";
			}
			finally
			{
				stWatch.Stop();
				LogHelper.WriteLog(GetType(), "获取公网地址花费时间：" + stWatch.Elapsed.TotalSeconds);
			}
		}

		public LoginAuthErrorInfo GetLoginAuthErrorInfo(Element element)
		{
			// Returns null for a null element, a non-Failure element, or an empty "msg" attribute,
			// so callers get an object only when there is message text.
			if (element == null)
			{
				return null;
			}
			try
			{
				var failure = element as Failure;
				if (failure == null)
				{
					return null;
				}
				var msg = failure.GetAttribute("msg");
				if (string.IsNullOrEmpty(msg))
				{
					return null;
				}
				return new LoginAuthErrorInfo() { ErrorMessage = msg };
			}
			catch (Exception)
			{
				// Any exception is logged with the element's text and also returns null, which
				// callers cannot tell apart from "no message".
				LogHelper.WriteLog(GetType(), "获取验证异常失败" + element.ToString());
				return null;
			}
		}
	}
}
