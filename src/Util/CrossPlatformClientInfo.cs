/*
 * Builds a machine fingerprint from mainboard, CPU, disk volume and network values, and each
 * getter always returns a non-empty string. The mainboard and CPU getters read HKLM registry
 * values through advapi32, the disk getter asks kernel32 for the system volume's serial, and the
 * MAC getter uses the managed network API. Any failure or empty result switches that getter to an
 * MD5 of the component name, machine name, user name and OS version. GenerateMachineID joins the
 * four values and hashes them with SHA256. The class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Management;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace BarCode.Util
{
    /// <summary>
    /// 跨平台客户端硬件信息获取类
    /// </summary>
    public class CrossPlatformClientInfo
    {
        #region Windows API 声明
        
        /// <summary>
        /// 获取卷序列号
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetVolumeInformation(
            string lpRootPathName,
            System.Text.StringBuilder lpVolumeNameBuffer,
            int nVolumeNameSize,
            out uint lpVolumeSerialNumber,
            out uint lpMaximumComponentLength,
            out uint lpFileSystemFlags,
            System.Text.StringBuilder lpFileSystemNameBuffer,
            int nFileSystemNameSize);
        
        /// <summary>
        /// 打开注册表项
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyEx(
            uint hKey,
            string subKey,
            uint ulOptions,
            uint samDesired,
            out IntPtr phkResult);
        
        /// <summary>
        /// 查询注册表值
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegQueryValueEx(
            IntPtr hKey,
            string lpValueName,
            int lpReserved,
            out uint lpType,
            byte[] lpData,
            ref uint lpcbData);
        
        /// <summary>
        /// 关闭注册表项
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);
        
        // Windows API 常量
        private const uint HKEY_LOCAL_MACHINE = 0x80000002;
        /// <summary>
        /// Read access mask for RegOpenKeyEx; any key opened with it is closed in
        /// GetRegistryValue's finally block.
        /// </summary>
        private const uint KEY_READ = 0x20019;
        
        #endregion
        
        /// <summary>
        /// 获取所有硬件信息（跨平台版本）
        /// </summary>
        /// <returns>硬件信息集合</returns>
        public Dictionary<string, string> GetAllHardwareInfo()
        {
            // Each getter runs here and again inside GenerateMachineID, so the registry, the
            // volume and the network are each queried twice per call.
            return new Dictionary<string, string>
            {
                { "Mainboard", GetMainboardSerial() },              // 主板序列号
                { "CPU", GetCPUSerial() },                        // CPU序列号
                { "HardDisk", GetHardDiskSerial() },               // 硬盘序列号
                { "MAC", GetMACAddress() },                      // MAC地址
                { "MachineID", GenerateMachineID() }             // 机器ID
            };
        }
        
        /// <summary>
        /// 获取主板序列号（主板序列号，用于标识主板）（跨平台）
        /// </summary>
        /// <returns>主板序列号</returns>
        public string GetMainboardSerial()
        {
            try
            {
                // 尝试从注册表获取主板序列号
                string value = GetRegistryValue(@"HARDWARE\DESCRIPTION\System\BIOS", "BaseBoardSerialNumber");
                // A missing key, a non-string value or a failed read all come back as null and
                // land here, giving a 32-character hex fallback keyed on "MAINBOARD".
                if (string.IsNullOrEmpty(value))
                {
                    return GenerateFallbackIdentifier("MAINBOARD");
                }
                return value;
            }
            catch
            {
                return GenerateFallbackIdentifier("MAINBOARD");
            }
        }
        
        /// <summary>
        /// 获取CPU序列号（跨平台）
        /// </summary>
        /// <returns>CPU序列号</returns>
        public string GetCPUSerial()
        {
            try
            {
                // 尝试获取CPU标识符
                string value = GetRegistryValue(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString");
                // The value read is the first processor's name string, so two machines with the
                // same CPU model give the same result here.
                if (string.IsNullOrEmpty(value))
                {
                    return GenerateFallbackIdentifier("CPU");
                }
                return value;
            }
            catch
            {
                return GenerateFallbackIdentifier("CPU");
            }
        }
        
        /// <summary>
        /// 获取硬盘序列号（跨平台）
        /// </summary>
        /// <returns>硬盘序列号</returns>
        public string GetHardDiskSerial()
        {
            try
            {
                // 尝试获取系统驱动器的卷序列号
                StringBuilder volumeName = new StringBuilder(256);
                StringBuilder fileSystemName = new StringBuilder(256);
                
                // The root of the system directory, e.g. "C:\" for "C:\Windows\system32", picks
                // the volume. The label and file system name buffers are filled but not used.
                int result = GetVolumeInformation(
                    Path.GetPathRoot(Environment.SystemDirectory), // 系统驱动器路径
                    volumeName,
                    volumeName.Capacity,
                    out uint serialNumber,
                    out uint maxComponentLength,
                    out uint fileSystemFlags,
                    fileSystemName,
                    fileSystemName.Capacity);
                
                // A nonzero return means success. The serial then prints as eight uppercase hex
                // digits, e.g. 0x1A2B3C4D gives "1A2B3C4D". A zero return or a thrown exception,
                // such as kernel32 failing to load, falls through to the DISK fallback.
                if (result != 0)
                {
                    return serialNumber.ToString("X8");
                }
            }
            catch
            {
                // 如果API调用失败，使用回退方案
            }
            
            return GenerateFallbackIdentifier("DISK");
        }
        
        /// <summary>
        /// 获取MAC地址（优先以太网，跨平台）
        /// </summary>
        /// <returns>MAC地址</returns>
        public string GetMACAddress()
        {
            try
            {
                // 获取所有活动的网络接口
                var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => nic.OperationalStatus == OperationalStatus.Up && 
                                 nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .OrderByDescending(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet) // 优先以太网
                    .ThenByDescending(nic => nic.Speed) // 然后按速度排序
                    .ToList();

                // Descending order puts Ethernet (true) before other types, then faster interfaces
                // first. Up interfaces other than loopback are kept.
                foreach (var networkInterface in networkInterfaces)
                {
                    // PhysicalAddress.ToString writes hex with no separators, e.g. "001A2B3C4D5E".
                    // An interface with no hardware address gives an empty string and is skipped.
                    var macAddress = networkInterface.GetPhysicalAddress().ToString();
                    if (!string.IsNullOrEmpty(macAddress))
                    {
                        return macAddress; // 返回第一个有效的MAC地址
                    }
                }
            }
            catch
            {
                // 如果获取失败，继续使用回退方案
            }
            
            // 使用回退方案生成MAC地址
            return GenerateFallbackIdentifier("NETWORK");
        }
        
        /// <summary>
        /// 生成机器唯一标识（跨平台）
        /// </summary>
        /// <returns>机器唯一ID</returns>
        public string GenerateMachineID()
        {
            // 获取所有硬件信息
            var hardwareInfo = new List<string>
            {
                GetMainboardSerial(),
                GetCPUSerial(),
                GetHardDiskSerial(),
                GetMACAddress()
            };
            
            // 过滤掉空值
            var validInfo = new List<string>();
            // Because each getter falls back to a hash rather than returning empty, all four
            // values pass this filter.
            foreach (var info in hardwareInfo)
            {
                if (!string.IsNullOrEmpty(info))
                {
                    validInfo.Add(info);
                }
            }
            
            // 如果有效信息不足，加入系统特定的信息作为补充
            if (validInfo.Count < 2)
            {
                validInfo.Add(Environment.MachineName);
                validInfo.Add(Environment.UserName);
                validInfo.Add(Environment.OSVersion.VersionString);
            }
            
            // 将所有信息组合并计算SHA256哈希值
            string combinedInfo = string.Join("|", validInfo.ToArray());
            
            // The joined string, e.g. "<board>|<cpu>|<disk>|<mac>", yields 32 SHA256 bytes, which
            // become 64 lowercase hex characters. A fallback in any slot ties the ID to the
            // machine name, the user name and the OS version.
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // 计算哈希值
                byte[] hashBytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(combinedInfo));
                
                // 将字节数组转换为十六进制字符串
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
            }
        }
        
        #region 私有辅助方法
        
        /// <summary>
        /// 从注册表获取值（仅在Windows上有效）
        /// </summary>
        /// <param name="subKey">注册表子键</param>
        /// <param name="valueName">值名称</param>
        /// <returns>注册表值</returns>
        private string GetRegistryValue(string subKey, string valueName)
        {
            // Starts at zero so the finally block closes a handle only when one was set.
            IntPtr hKey = IntPtr.Zero;
            try
            {
                // 打开注册表项
                int result = RegOpenKeyEx(HKEY_LOCAL_MACHINE, subKey, 0, KEY_READ, out hKey);
                // Zero means success for both registry calls; any other code, such as a missing
                // key, ends in the null return.
                if (result == 0)
                {
                    // 查询值
                    uint type;
                    // A value longer than 1024 bytes makes RegQueryValueEx return a nonzero
                    // more-data code, so null is returned instead of a cut-off string.
                    byte[] data = new byte[1024];
                    uint dataSize = (uint)data.Length;
                    result = RegQueryValueEx(hKey, valueName, 0, out type, data, ref dataSize);
                    if (result == 0)
                    {
                        // REG_SZ
                        if (type == 1) 
                        {
                            // Type 1 is REG_SZ. dataSize counts the terminating null byte, so one
                            // byte is dropped; e.g. a 6-byte result decodes 5 characters. A zero
                            // size would make the count -1 and throw, which the empty catch turns
                            // into null.
                            return Encoding.UTF8.GetString(data, 0, (int)dataSize - 1);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (hKey != IntPtr.Zero)
                {
                    RegCloseKey(hKey);
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// 生成回退标识符（当无法获取硬件信息时使用）
        /// </summary>
        /// <param name="componentType">组件类型</param>
        /// <returns>回退标识符</returns>
        private string GenerateFallbackIdentifier(string componentType)
        {
            // 使用更固定的值生成唯一标识符，避免每次运行都不同
            string info = $"{componentType}_{Environment.MachineName}_{Environment.UserName}_{Environment.OSVersion.Version}";
            
            // The input looks like "CPU_<machine>_<user>_<OS version>". The result stays the same
            // across runs for one account on one machine, differs for each component type and
            // changes with the account or OS version.
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] hashBytes = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(info));
                StringBuilder md5String = new StringBuilder();
                
                foreach (byte b in hashBytes)
                {
                    // "x2" writes each of the 16 hash bytes as two lowercase hex digits, giving 32
                    // characters.
                    md5String.Append(b.ToString("x2"));
                }
                
                return md5String.ToString();
            }
        }
        #endregion
    }
}
