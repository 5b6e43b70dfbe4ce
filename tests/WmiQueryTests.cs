/*
 * Stores WMI instances through ManagementClass and Put into the in-memory per-class lists, then
 * reads them through WmiRawSMBiosData and WmiQuery.
 */
using System.Management;
using Intel.Utilities.WMI;
using Xunit;

namespace Intel.Utilities.Tests
{
    public class WmiQueryTests
    {
        /// <summary>
        /// A path without a namespace is filed under root\cimv2. Put adds the instance to the list
        /// that GetInstances and ManagementObjectSearcher.Get read.
        /// </summary>
        private static void PutInstance(string classPath, string property, object value)
        {
            ManagementObject instance = new ManagementClass(classPath).CreateInstance();
            instance[property] = value;
            instance.Put();
        }

        [Fact]
        public void RawSMBiosDataIsTheQueriedProperty()
        {
            byte[] tables = { 0, 24, 0, 0, 1, 2, 3 };
            PutInstance(@"root\WMI:MSSmBios_RawSMBiosTables", "SMBiosData", tables);

            WmiRawSMBiosData smbios = new WmiRawSMBiosData(@"root\WMI", "SELECT * FROM MSSmBios_RawSMBiosTables", "SMBiosData");

            // The arrays are compared element by element.
            Assert.Equal(tables, smbios.GetRawSmbiosData());
        }

        [Fact]
        public void PropertyValueIsConvertedOrDefault()
        {
            PutInstance("Win32_Processor", "MaxClockSpeed", (uint)3600);
            PutInstance("Win32_BIOS", "Manufacturer", "Intel Corp.");

            // The stored uint 3600 must come back converted to int, and as the string "3600" on
            // the next line.
            Assert.Equal(3600, WmiQuery.GetPropertyValue<int>("Win32_Processor", "MaxClockSpeed"));
            Assert.Equal("3600", WmiQuery.GetPropertyValue<string>("Win32_Processor", "MaxClockSpeed"));
            // Reading a missing property makes the indexer throw, and the expected result is
            // default(int), 0.
            Assert.Equal(0, WmiQuery.GetPropertyValue<int>("Win32_Processor", "NoSuchProperty"));
            // A string that cannot be converted to int also gives 0.
            Assert.Equal(0, WmiQuery.GetPropertyValue<int>("Win32_BIOS", "Manufacturer"));
            // A class with no stored instances gives default(string), null.
            Assert.Null(WmiQuery.GetPropertyValue<string>("Win32_NoInstances", "Manufacturer"));
        }
    }
}
