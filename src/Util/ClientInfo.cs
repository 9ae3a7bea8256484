/*
 * Reads hardware identifiers of the local Windows machine and folds them into a device
 * fingerprint. Mainboard and CPU values come first from the raw SMBIOS table fetched through
 * GetSystemFirmwareTable, then from HKLM registry values; for the mainboard, the C: volume serial
 * is the last source. The MAC address comes from the first active, non-tunnel adapter.
 * GenerateMachineId combines whichever values are present, falls back to the machine name, and
 * returns the MD5 of that text as 32 lowercase hex characters. The three hardware getters catch
 * their errors and return an empty string instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Security.Cryptography;

/// <summary>
/// 客户端机器信息，获取CPU序列号，硬盘序列号，MAC地址，计算机名
/// </summary>
namespace BarCode.Util
{
    /// <summary>
    /// The class holds no state, so every call reads its sources again. GenerateMachineId therefore
    /// fetches the SMBIOS table twice, once for the mainboard and once for the CPU.
    /// </summary>
    public class ClientInfo
    {
        // GetSystemFirmwareTable（kernel32）
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern uint GetSystemFirmwareTable(
            uint FirmwareTableProviderSignature, // 'RSMB' for SMBIOS/DMI
            uint FirmwareTableID,                // 传 0
            IntPtr pFirmwareTableBuffer,         // 大 buffer 指针
            uint BufferSize);

        // 'RSMB'
        private const uint RSMB = 0x52534D42;


        /// <summary>
        /// GetVolumeSerial uses only the serial number from this call. The name buffers are sized
        /// by the caller, and their capacities are passed as the sizes.
        /// </summary>
        [DllImport("kernel32.dll",
            CharSet = CharSet.Auto)]
        static extern Boolean GetVolumeInformation(
            string lpRootPathName,
            System.Text.StringBuilder lpVolumeNameBuffer,
            Int32 nVolumeNameSize,
            out UInt32 lpVolumeSerialNumber,
            out UInt32 lpMaximumComponentLength,
            out UInt32 lpFileSystemFlags,
            System.Text.StringBuilder lpFileSystemNameBuffer,
            Int32 nFileSystemNameSize); 

        /// <summary>
        /// 获取主板序列号
        /// 优先解析 SMBIOS Type 2 (Baseboard) 的 Serial Number 字段；
        /// 若失败, 回退到注册表的 BaseBoardSerialNumber 或 BaseBoardProduct；
        /// 作为最后回退, 返回系统盘卷序列号（非主板，但稳定）。
        /// </summary>
        public string GetMainboardSerial()
        {
            // Each later source is tried only when the earlier one gives an empty result. An
            // exception at any step skips the remaining sources and returns an empty string.
            try
            {
                // 1) 优先：SMBIOS Type 2 (Baseboard) Serial Number（字符串索引 offset 7）
                byte[] smbios = GetSmbiosTable();
                if (smbios != null)
                {
                    string serial = ParseSmbiosStringField(smbios, 2, 7);
                    if (!string.IsNullOrEmpty(serial))
                        return serial.Trim();
                }

                // 2) 次选：注册表（部分环境可用）
                string fromReg = ReadRegistryString(@"HARDWARE\DESCRIPTION\System\BIOS", "BaseBoardSerialNumber")
                                 ?? ReadRegistryString(@"HARDWARE\DESCRIPTION\System\BIOS", "BaseBoardProduct");
                // The ?? moves on to BaseBoardProduct only when BaseBoardSerialNumber is absent.
                // An empty serial value is not null, so it skips BaseBoardProduct and goes
                // straight to the volume serial.
                if (!string.IsNullOrEmpty(fromReg))
                    return fromReg.Trim();

                // 3) 兜底：系统盘卷序列号（非主板但稳定）
                string vol = GetVolumeSerial("C");
                // The volume serial comes back as eight uppercase hex digits, for example 000000FF
                // for a serial of 255.
                if (!string.IsNullOrEmpty(vol))
                    return vol;
            }
            catch
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取CPU序列号
        /// 优先从 SMBIOS Type 4 (Processor) 中读取；
        /// 若失败回退到注册表 ProcessorNameString；
        /// </summary>
        public string GetCpuId()
        {
            try
            {
                // 优先：从 SMBIOS Type 4 结构 offset 8 (Processor ID) 处读取 8 字节
                byte[] smbios = GetSmbiosTable();
                if (smbios != null)
                {
                    // Reads 8 raw bytes at offset 8 of the type 4 structure and returns them as
                    // 16 lowercase hex characters.
                    string cpuid = ParseProcessorIdFromSmbios(smbios, 4, 8, 8);
                    if (!string.IsNullOrEmpty(cpuid))
                        return cpuid;
                }

                // 回退：注册表 ProcessorNameString
                string fromReg = ReadRegistryString(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString");
                // This fallback returns the processor's display name, not an ID, so machines with
                // the same CPU model get the same value here.
                if (!string.IsNullOrEmpty(fromReg))
                    return fromReg.Trim();
            }
            catch
            {
                // 忽略异常
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取系统中第一个有效的MAC地址
        /// </summary>
        public string GetMacAddress()
        {
            try
            {
                // Adapters are checked in the order returned, and the loop stops at the first one
                // that qualifies.
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface adapter in adapters)
                {
                    PhysicalAddress mac = adapter.GetPhysicalAddress();
                    byte[] macBytes = mac.GetAddressBytes();

                    // The first adapter that is up, is no tunnel and has a nonzero address wins, so
                    // which adapter is used depends on the order the system enumerates them in.
                    if (macBytes != null && Array.Exists(macBytes, b => b != 0)
                        && adapter.OperationalStatus == OperationalStatus.Up
                        && adapter.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                    {
                        // BitConverter joins the bytes as uppercase hex with dashes. For example,
                        // bytes 0, 26, 43, 60, 77, 94 become 00-1A-2B-3C-4D-5E.
                        string macAdd = BitConverter.ToString(macBytes).Trim();
                        if (!string.IsNullOrEmpty(macAdd))
                        {
                            return macAdd;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // 处理异常，例如日志记录
                Console.WriteLine("获取 MAC 地址时出错: " + ex.Message);
            }

            return string.Empty;
        }

      
        ///<summary>
        ///获取当前运行电脑的计算机名
        ///</summary>
        public string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// 生成设备唯一标识(硬件指纹) - 推荐用于绑定授权
        /// 组合关键硬件信息并计算哈希，确保唯一性和跨重启一致性
        /// </summary>
        /// <returns>设备硬件指纹(MD5哈希格式,32位小写字母)</returns>
        public string GenerateMachineId()
        {
            // 优先使用稳定的硬件标识
            string mainboard = GetMainboardSerial();
            string cpu = GetCpuId();
            string mac = GetMacAddress();

            // 构建硬件摘要字符串
            string hardwareInfo = null;

            // 如果有主板序列号，优先使用
            if (!string.IsNullOrEmpty(mainboard) && !string.IsNullOrEmpty(cpu))
            {
                hardwareInfo = $"{mainboard}-{cpu}";
            }
            // 否则使用CPU + MAC
            else if (!string.IsNullOrEmpty(cpu) && !string.IsNullOrEmpty(mac))
            {
                hardwareInfo = $"{cpu}-{mac}";
            }
            // 最后使用MAC地址
            else if (!string.IsNullOrEmpty(mac))
            {
                hardwareInfo = mac;
            }
            else
            {
                // 所有硬件信息都获取失败,使用计算机名作为后备
                hardwareInfo = Environment.MachineName ?? string.Empty;
            }

            // 计算MD5哈希作为设备唯一标识
            using (var md5 = MD5.Create())
            {
                // The 16 hash bytes become 32 hex characters once the dashes are removed. The
                // result changes whenever a different source is chosen, for example when another
                // adapter comes first.
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(hardwareInfo));
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();
            }
        }



        // 支持方法：读取整个 SMBIOS 表到 byte[] 数组（完整拷贝）
        private byte[] GetSmbiosTable()
        {
            try
            {
                // The first call passes no buffer and gets the required size back. A return of 0
                // means no table or a failed call.
                uint size = GetSystemFirmwareTable(RSMB, 0, IntPtr.Zero, 0);
                if (size == 0) return null;

                // Alloc and fetch
                IntPtr pBuf = IntPtr.Zero;
                try
                {
                    pBuf = Marshal.AllocHGlobal((int)size);
                    uint ret = GetSystemFirmwareTable(RSMB, 0, pBuf, size);
                    // Anything other than exactly the size asked for is treated as failure, so a
                    // short or resized read is never copied.
                    if (ret == 0 || ret != size) return null;

                    byte[] outBuf = new byte[size];
                    Marshal.Copy(pBuf, outBuf, 0, (int)size);
                    return outBuf;
                }
                finally
                {
                    // The finally frees the unmanaged buffer on every path, including the early
                    // return above.
                    if (pBuf != IntPtr.Zero) Marshal.FreeHGlobal(pBuf);
                }
            }
            catch
            {
                return null;
            }
        }

        // 支持方法：从 SMBIOS 表中按 structure type 和 offset 读取字符串字段（返回首个匹配）
        private string ParseSmbiosStringField(byte[] table, byte typeWanted, int offsetIndex)
        {
            if (table == null || table.Length < 4) return null;

            // The buffer starts with the 8-byte RawSMBIOSData header; the structures follow it.
            int pos = 8;
            // Each structure is a formatted area of length bytes that starts with a 4-byte header.
            // After it comes a string set ending in two zero bytes.
            while (pos + 4 < table.Length)
            {
                // SMBIOS header: type (1), length (1), handle (2)
                byte type = table[pos];
                byte length = table[pos + 1];

                // A length of 0 cannot even hold the header, so parsing stops there.
                if (length == 0)
                    break; // malformed

                // End of structure marker
                if (type == 127) // End-of-table per spec
                    break;

                if (type == typeWanted)
                {
                    // Structure found. Next, find string pool
                    // offsetIndex: 标准字段偏移（如 Baseboard SN 在 struct offset 7）
                    if (pos + offsetIndex < table.Length && offsetIndex < length)
                    {
                        byte stringIndex = table[pos + offsetIndex];
                        if (stringIndex != 0)
                        {
                            // Strings follow the formatted area, terminated by 00 00
                            int stringsStart = pos + length;
                            if (stringsStart >= table.Length) return null;

                            // parse string pool into list
                            List<string> strings = new List<string>();
                            int si = stringsStart;
                            // Strings are collected in order and empty ones are skipped. For
                            // example, the pool A\0B\0\0 gives A and B, so string index 2 returns
                            // B. Bytes above 127 are decoded by ASCII as question marks.
                            while (si < table.Length)
                            {
                                // find next zero
                                if (table[si] == 0)
                                {
                                    // double zero -> end
                                    if (si + 1 < table.Length && table[si + 1] == 0) break;
                                    // empty string
                                    si++;
                                    continue;
                                }
                                int start = si;
                                while (si < table.Length && table[si] != 0) si++;
                                int len = si - start;
                                if (len > 0)
                                {
                                    string text = Encoding.ASCII.GetString(table, start, len);
                                    strings.Add(text);
                                }
                                // skip the zero
                                si++;
                            }

                            // stringIndex is 1-based index into strings
                            // String indexes are 1-based, and 0 means no string, so index 1 maps
                            // to strings[0].
                            if (stringIndex >= 1 && stringIndex <= strings.Count)
                            {
                                return strings[stringIndex - 1];
                            }
                        }
                    }
                }

                // move to next structure: header length + strings pool + two zero bytes
                int next = pos + length;
                if (next >= table.Length) break;
                // skip strings until double-zero
                int sIdx = next;
                bool found = false;
                while (sIdx + 1 < table.Length)
                {
                    if (table[sIdx] == 0 && table[sIdx + 1] == 0)
                    {
                        next = sIdx + 2;
                        found = true;
                        break;
                    }
                    sIdx++;
                }
                // Without a terminator there is no way to locate the next structure, so the walk
                // ends.
                if (!found) break;
                pos = next;
            }

            return null;
        }

        // 支持方法：解析指定类型的结构并从结构偏移处读取字节，转为十六进制字符串
        private string ParseProcessorIdFromSmbios(byte[] table, byte typeWanted, int offsetInStruct, int lengthBytes)
        {
            if (table == null || table.Length < 4) return null;
            int pos = 8; // after the 8-byte RawSMBIOSData header
            while (pos + 4 < table.Length)
            {
                byte type = table[pos];
                byte length = table[pos + 1];
                if (length == 0) break;
                if (type == 127) break;

                if (type == typeWanted)
                {
                    // 从给定的结构偏移读取
                    int copyPos = pos + offsetInStruct;
                    // Bytes are copied only if the full requested range fits in the buffer and the
                    // offset lies inside the formatted area. take then trims the range to that
                    // area: length 10, offset 8 and 8 bytes give a take of 2, so 4 hex characters.
                    if (copyPos + lengthBytes <= table.Length && offsetInStruct < length)
                    {
                        // build hex string
                        int take = Math.Min(lengthBytes, length - offsetInStruct);
                        if (take <= 0) return null;
                        byte[] tmp = new byte[take];
                        Array.Copy(table, copyPos, tmp, 0, take);
                        // convert to lowercase hex without spaces
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < tmp.Length; i++)
                        {
                            // Each byte becomes two lowercase digits in stored order, for example
                            // 10 becomes 0a.
                            sb.AppendFormat("{0:x2}", tmp[i]);
                        }
                        return sb.ToString();
                    }
                }

                // advance
                int next = pos + length;
                if (next >= table.Length) break;
                // skip string area to find double zero
                int sIdx = next;
                bool found = false;
                while (sIdx + 1 < table.Length)
                {
                    if (table[sIdx] == 0 && table[sIdx + 1] == 0)
                    {
                        next = sIdx + 2;
                        found = true;
                        break;
                    }
                    sIdx++;
                }
                if (!found) break;
                pos = next;
            }

            return null;
        }

        // 支持方法：读取 HKLM 下的注册表字符串值
        private string ReadRegistryString(string keyPath, string valueName)
        {
            try
            {
                // OpenSubKey opens the key read-only and yields null when the key does not exist.
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (k != null)
                    {
                        object v = k.GetValue(valueName);
                        // ToString turns non-string values, such as a DWORD, into their decimal
                        // text.
                        if (v != null) return v.ToString();
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        // 卷序列号回退（用 GetVolumeInformation）
        private string GetVolumeSerial(string driveLetter)
        {
            try
            {
                if (string.IsNullOrEmpty(driveLetter)) return null;
                // The root is built in the C:\ form, with a trailing backslash, which
                // GetVolumeInformation requires.
                string root = driveLetter + ":\\";
                UInt32 serial, maxLen, flags;
                System.Text.StringBuilder volName = new System.Text.StringBuilder(261);
                System.Text.StringBuilder fsName = new System.Text.StringBuilder(261);
                bool ok = GetVolumeInformation(root, volName, volName.Capacity, out serial, out maxLen, out flags, fsName, fsName.Capacity);
                if (ok)
                {
                    return serial.ToString("X8");
                }
            }
            catch
            {
            }
            return null;
        }
    }
}
