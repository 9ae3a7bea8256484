using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using BarCode.Util;
using Xunit;

namespace BarCode.Tests
{
    public class ClientInfoTests
    {
        private static string Hash(HashAlgorithm algorithm, string text)
        {
            using (algorithm)
            {
                return string.Concat(algorithm.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        [Fact]
        public void ClientInfo1HashesMainboardAndCpuFromWmi()
        {
            // A machine whose board serial and processor id are null, as on many virtual machines.
            Assert.Equal(Hash(MD5.Create(), "-"), new ClientInfo1().GenerateMachineId());

            Environment.SetEnvironmentVariable("WMI_Win32_BaseBoard_SerialNumber", "BOARD-1");
            Environment.SetEnvironmentVariable("WMI_Win32_Processor_ProcessorId", "CPU-1");
            try
            {
                Assert.Equal(Hash(MD5.Create(), "BOARD-1-CPU-1"), new ClientInfo1().GenerateMachineId());
            }
            finally
            {
                Environment.SetEnvironmentVariable("WMI_Win32_BaseBoard_SerialNumber", null);
                Environment.SetEnvironmentVariable("WMI_Win32_Processor_ProcessorId", null);
            }
        }

        [Fact]
        public void CrossPlatformClientInfoHashesItsFourValues()
        {
            var info = new CrossPlatformClientInfo().GetAllHardwareInfo();

            Assert.Equal(new[] { "Mainboard", "CPU", "HardDisk", "MAC", "MachineID" }, info.Keys);
            Assert.Equal(Hash(SHA256.Create(), string.Join("|", info["Mainboard"], info["CPU"], info["HardDisk"], info["MAC"])), info["MachineID"]);
        }

        // No SMBIOS, registry or volume serial under Mono, so the ID comes from the MAC, or from the
        // machine name where no adapter has one.
        [Fact]
        public void ClientInfoFallsBackToTheMacAddress()
        {
            var info = new ClientInfo();
            Assert.Equal("", info.GetMainboardSerial());
            Assert.Equal("", info.GetCpuId());
            string mac = info.GetMacAddress();
            // Only an adapter that is up, with a nonzero address, counts.
            Assert.True(mac == "" || NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && BitConverter.ToString(n.GetPhysicalAddress().GetAddressBytes()) == mac && mac.Any(c => c != '0' && c != '-')));

            Assert.Equal(Hash(MD5.Create(), mac != "" ? mac : Environment.MachineName), info.GenerateMachineId());
        }
    }
}
