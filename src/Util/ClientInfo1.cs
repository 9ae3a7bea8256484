/*
 * Reads hardware traits of a Windows machine through WMI and the network API, and hashes two of
 * them into a client ID. GenerateMachineId queries the mainboard and CPU, joins the two results
 * and hashes them with MD5. The MAC address and computer name getters stand alone and feed nothing
 * else here. The class keeps no state, so its methods can be called in any order. Only
 * GetMacAddress catches errors, so a WMI failure in the other queries reaches the caller.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.Management;

namespace BarCode.Util
{
    /// <summary>
    /// 用于获取客户端硬件特征信息的类
    /// </summary>
    public class ClientInfo1
    {
        /// <summary>
        /// 获取主板序列号（主板序列号，用于标识主板）
        /// </summary>
        /// <returns>主板序列号</returns>
        public string GetMainboardSerial()
        {
            // 使用WMI（Windows Management Instrumentation）查询主板信息
            string wmiQuery = "SELECT SerialNumber FROM Win32_BaseBoard";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
            ManagementObjectCollection results = searcher.Get();

            // The loop returns on its first pass, so only the first board object is read, and a
            // null SerialNumber becomes an empty string.
            foreach (ManagementObject obj in results)
            {
                return obj["SerialNumber"]?.ToString() ?? string.Empty; // 获取主板序列号
            }

            return string.Empty;  // 如果获取不到返回空字符串
        }

        /// <summary>
        /// 获取CPU序列号（处理器唯一标识）
        /// </summary>
        /// <returns>CPU序列号</returns>
        public string GetCpuId()
        {
            string wmiQuery = "SELECT ProcessorId FROM Win32_Processor";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
            ManagementObjectCollection results = searcher.Get();

            // WMI gives one Win32_Processor object per processor, and only the first one's
            // ProcessorId is used.
            foreach (ManagementObject obj in results)
            {
                return obj["ProcessorId"]?.ToString() ?? string.Empty;  // 获取处理器ID
            }

            return string.Empty;  // 如果获取不到返回空字符串
        }

        /// <summary>
        /// 获取MAC地址（网卡的物理地址）
        /// </summary>
        /// <returns>MAC地址</returns>
        public string GetMacAddress()
        {
            try
            {
                // Interfaces are taken in enumeration order; only one that is up, is no tunnel and
                // has a nonzero address counts. The dash-separated form, e.g. "00-1A-2B-3C-4D-5E",
                // differs from CrossPlatformClientInfo.GetMACAddress.
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface networkInterface in interfaces)
                {
                    // 获取网络接口的物理地址（MAC地址）
                    var macAddressBytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
                    // Array.Exists rejects an all-zero address, and an empty byte array fails it
                    // too.
                    if (macAddressBytes != null && Array.Exists(macAddressBytes, b => b != 0)
                        && networkInterface.OperationalStatus == OperationalStatus.Up
                        && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    {
                        // 转换MAC地址为字符串格式
                        string macAddress = BitConverter.ToString(macAddressBytes).Trim();
                        if (!string.IsNullOrEmpty(macAddress))
                        {
                            return macAddress;  // 返回有效的MAC地址
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 处理异常，打印错误信息
                Console.WriteLine("获取 MAC 地址时出错: " + ex.Message);
            }

            // Reached when no interface qualifies and also after a caught exception, so the caller
            // cannot tell the two apart.
            return string.Empty;  // 如果无法获取，则返回空字符串
        }
        /// <summary>
        /// 获取计算机名称
        /// </summary>
        /// <returns>计算机名称</returns>
        public string GetComputerName()
        {
            return Environment.MachineName;  // 获取计算机名称
        }

        /// <summary>
        /// 基于主板、CPU生成唯一客户端ID
        /// </summary>
        /// <returns>唯一客户端ID</returns>
        public string GenerateMachineId()
        {
            // 获取主板序列号和CPU序列号
            string mainboardSerial = GetMainboardSerial();
            // Neither query is guarded here. If both return empty, the hashed input is just "-",
            // and every such machine gets the same ID.
            string cpuId = GetCpuId();

            // 将主板序列号、CPU序列号合并
            string combinedData = $"{mainboardSerial}-{cpuId}";

            // 生成MD5哈希值作为唯一客户端ID
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(combinedData));
                // The 16 MD5 bytes print as "AB-CD-..."; dropping the dashes and lowering the case
                // leaves 32 hex characters.
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();  // 返回哈希值的字符串形式
            }
        }
    }
}
