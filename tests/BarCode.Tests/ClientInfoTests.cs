using System;
using System.Linq;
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

            Assert.Equal(Hash(MD5.Create(), mac != "" ? mac : Environment.MachineName), info.GenerateMachineId());
        }
    }
}
