/*
 * Exercises the CLI and custom catalog services against the description files copied beside the
 * test binaries. Each test instance re-registers the static shipped CatalogueService with the
 * process-wide CommonServiceLocator provider, because some tests register their own catalog
 * instead. Tests that need extra devices write PLC description files into the shipped folder and
 * register a fresh CatalogueService so its lazy device list picks them up; Dispose deletes those
 * files afterwards. Assertions pin concrete values of the shipped catalog, such as counts, codes
 * and masks, so they change when those files change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.CatalogResources.Dorribex;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.CLICom;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.Exceptions;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using Xunit;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.Tests
{
    /// <summary>
    /// The catalog jobs as a caller runs them: the shipped catalog registered through the service locator.
    /// </summary>
    public class CatalogTests : IDisposable
    {
        private static readonly Version CatalogVersion = new Version(1, 0);

        /// <summary>
        /// Static, so its device list is loaded once and will not contain files that a test writes
        /// later.
        /// </summary>
        private static readonly CatalogueService ShippedCatalog = new CatalogueService(CatalogVersion);

        /// <summary>
        /// The folder that CatalogueService scans: its resources folder, then Dorribex, under the
        /// application folder.
        /// </summary>
        private static readonly string CatalogFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CatalogResources", "Dorribex");

        private readonly ICliCatalogService cli = CliCatalogService.Instance;

        private readonly ICatalogCustomService custom = new CatalogCustomService();

        private readonly List<string> writtenFiles = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with the shipped catalog
        /// registered.
        /// </summary>
        public CatalogTests()
        {
            Register(ShippedCatalog);
        }

        public void Dispose()
        {
            // File.Delete does not throw for a path that no longer exists.
            writtenFiles.ForEach(File.Delete);
        }

        [Fact]
        public void StringPropertyComesFromTheFamilyBaseThroughTheInclude()
        {
            string value = null;
            // The same variable is reused across calls, and each true result overwrites it; the
            // two references expect 8000 and 2000.
            Assert.True(cli.GetStringProperty("TM200C24T", "MemoryWordsMax", ref value));
            Assert.Equal("8000", value);
            Assert.True(cli.GetStringProperty("TM100C40R", "MemoryWordsMax", ref value));
            Assert.Equal("2000", value);
        }

        [Fact]
        public void NumberPropertiesReadHexOnlyWithThePrefix()
        {
            ushort code = 0;
            Assert.True(cli.GetUshortProperty("TM3RDM16R", "CatalogIdCode", ref code));
            Assert.Equal(0x101, code);
            int intCode = 0;
            Assert.True(cli.GetIntProperty("TM3RDM32R", "CatalogIdCode", ref intCode));
            Assert.Equal(0x102, intCode);
            uint timers = 0;
            // GetUlongProperty fills a uint here, so the expected value is written as 255u.
            Assert.True(cli.GetUlongProperty("TM200C24T", "TimersMax", ref timers));
            Assert.Equal(255u, timers);
        }

        [Fact]
        public void FlagPropertyFollowsTheDetails()
        {
            bool flag = false;
            Assert.True(cli.GetBoolProperty("TM200CE24T", "HasEthernet", ref flag));
            Assert.True(flag);
            // The flag is still true from the call before, so the expected false must come from
            // this call.
            Assert.True(cli.GetBoolProperty("TM200C24T", "HasEthernet", ref flag));
            Assert.False(flag);
        }

        [Fact]
        public void BuiltInPropertiesComeFromIdDetailsAndReflexOutputs()
        {
            ushort value = 0;
            Assert.True(cli.GetUshortProperty("TM200C24T", "PlcType", ref value));
            // 0x2C2 is also the type code that LookupDevice maps back to TM200C24T.
            Assert.Equal(0x2C2, value);
            Assert.True(cli.GetUshortProperty("TM200C24T", "DigitalOutputsMax", ref value));
            Assert.Equal(10, value);
            Assert.True(cli.GetUshortProperty("TM200C24T", "HSC1RFX0Mask", ref value));
            // 1 << 4 is 16, a mask with only bit 4 set; TM200C24R expects 0.
            Assert.Equal(1 << 4, value);
            Assert.True(cli.GetUshortProperty("TM200C24R", "HSC1RFX0Mask", ref value));
            Assert.Equal(0, value);
            Assert.True(cli.GetUshortProperty("TM200C24T", "PLSPWM3OutputMask", ref value));
            Assert.Equal(8, value);

            // The fixed values of this reference hold when the catalog has the device too.
            Write("TWDXCPRTC", string.Empty);
            // A fresh catalog is registered so that the file just written is among its devices.
            Register(new CatalogueService(CatalogVersion));
            Assert.True(cli.GetUshortProperty("TWDXCPRTC", "OptionMask", ref value));
            Assert.Equal(4, value);
            Assert.True(cli.GetUshortProperty("TWDXCPRTC", "ConnectorsAvailable", ref value));
            Assert.Equal(0, value);
        }

        [Fact]
        public void PtoMasksComeFromThePtoMapping()
        {
            uint mask = 0;
            Assert.True(cli.GetUlongProperty("TM200C24T", "PTO0_RefInputMask", ref mask));
            Assert.Equal(0x04u, mask);
            Assert.True(cli.GetUlongProperty("TM200C24T", "PTO1_PulseDirOutputMask", ref mask));
            Assert.Equal(0x0Cu, mask);
            Assert.True(cli.GetUlongProperty("TM200C24T", "PTO0_ZPhaseInputMask", ref mask));
            // 0xFF is the NotUsedMask that PtoIoMappingCollection gives a mapping without a mask
            // attribute.
            Assert.Equal(0xFFu, mask);
        }

        [Fact]
        public void DevicesAreListedAndFoundByKindAndTypeCode()
        {
            string[] references = null;
            Assert.True(cli.GetEquipIds("Cartridge", ref references));
            // These counts depend on the shipped description files; a new file of either kind
            // changes them.
            Assert.Equal(8, references.Length);
            Assert.Contains("TMCR2AQ2C", references);
            Assert.True(cli.GetEquipIds("PLC", ref references));
            Assert.Equal(28, references.Length);

            string device = null;
            Assert.True(cli.LookupDevice("PLC", 0x2C2, ref device));
            Assert.Equal("TM200C24T", device);
            Assert.True(cli.LookupDevice("Module", 0x102, ref device));
            Assert.Equal("TM3RDM32R", device);

            string path = null;
            cli.GetAbsoluteCatalogPath(ref path);
            // The returned path is the resources folder, so the description folder sits inside it.
            Assert.True(Directory.Exists(Path.Combine(path, "Dorribex")));
        }

        [Fact]
        public void CustomServiceLoadsTheDescriptionFileAndItsDetails()
        {
            Device device = custom.LoadCustomDevice(CatalogVersion, "TM200CE40T");
            Assert.Equal("M200 2E6", device.Identification.Id);
            // MemoryManagement sits directly under Custom, so the include has been expanded in
            // place.
            Assert.Equal("8000", device.Custom.Element("MemoryManagement").Element("MemoryWordsMax").Value);
            Assert.Equal("8", custom.LoadValue(CatalogVersion, "TM3RDM16R", DetailFields.DigitalInputs));
        }

        [Fact]
        public void CustomServiceLoadsTheDeviceOfThatVeryNameNotOneStartingTheSame()
        {
            // These references share leading letters, so each must come back under exactly its own
            // name, not a neighbour's.
            foreach (string reference in new[] { "TM100C16R", "TM100C24R", "TM100C40R", "TMCR2SL1" })
            {
                Assert.Equal(reference, custom.LoadCustomDevice(CatalogVersion, reference).Informations.Name.Default);
            }
        }

        [Fact]
        public void ResourceClassesGiveTheDescriptionTextAndTheImage()
        {
            Assert.Contains("<Name>TM200C24T</Name>", DorribexDeviceDescription.TM200C24T);
            Assert.Contains("<MemoryWordsMax>2000</MemoryWordsMax>", DorribexDeviceDescription._M100_Base);
            Assert.Equal(1, DorribexImages.TMCR2AI2.Width);
        }

        [Fact]
        public void UnknownReferenceGivesFalseNullOrEmpty()
        {
            string value = "unset";
            // A missing reference gives false and still resets the value, from "unset" to an empty
            // string; LookupDevice resets it to null.
            Assert.False(cli.GetStringProperty("TM999", "MemoryWordsMax", ref value));
            Assert.Equal(string.Empty, value);
            Assert.False(cli.LookupDevice("PLC", 0xFFF, ref value));
            Assert.Null(value);

            var standardError = Console.Error;
            var errors = new StringWriter();
            // The loggers read Console.Error at each write, so swapping it here captures their
            // messages.
            Console.SetError(errors);
            Assert.Null(custom.LoadCustomDevice(CatalogVersion, "TM999"));
            Assert.Equal(string.Empty, custom.LoadValue(CatalogVersion, "TM999", DetailFields.DigitalInputs));
            Console.SetError(standardError);
            Assert.Contains("The device TM999 could not be loaded", errors.ToString());
            Assert.Contains("The DigitalInputs value of the device TM999 could not be loaded", errors.ToString());
        }

        [Fact]
        public void UnknownEquipTypeThrows()
        {
            string[] references = null;
            string device = null;
            // An equipment type outside the known kinds throws rather than returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => cli.GetEquipIds("Robot", ref references));
            Assert.Throws<ArgumentOutOfRangeException>(() => cli.LookupDevice("Robot", 1, ref device));
        }

        [Fact]
        public void UnknownPtoPropertyOrMappingThrows()
        {
            uint mask = 0;
            // Both an unknown mask name and a PTO index with no mapping throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => cli.GetUlongProperty("TM200C24T", "PTO0_SpeedMask", ref mask));
            Assert.Throws<InvalidOperationException>(() => cli.GetUlongProperty("TM200C24T", "PTO2_RefInputMask", ref mask));
        }

        [Fact]
        public void BaseFileIsNoDeviceAndFailsWithItsPath()
        {
            // Names starting with an underscore are base files; asking for one directly fails, and
            // the message is the file's full path.
            var exception = Assert.Throws<LoadFailedException>(() => custom.LoadCustomDevice(CatalogVersion, "_M100_Base"));
            Assert.Equal(Path.Combine(CatalogFolder, "_M100_Base.xml"), exception.Message);
        }

        [Fact]
        public void MemoryManagementComesBeforeConfigurationBeforeConfigurationStructure()
        {
            // A is defined in all three places, B in the last two and C only in
            // ConfigurationStructure, so the results 1, 2 and 3 show which place wins.
            Write("ZORDER", "<Custom><MemoryManagement><A>1</A></MemoryManagement><Configuration><A>2</A><B>2</B></Configuration></Custom>"
                + "<ConfigurationStructure><A>3</A><B>3</B><C>3</C></ConfigurationStructure>");
            Register(new CatalogueService(CatalogVersion));

            string value = null;
            Assert.True(cli.GetStringProperty("ZORDER", "A", ref value));
            Assert.Equal("1", value);
            Assert.True(cli.GetStringProperty("ZORDER", "B", ref value));
            Assert.Equal("2", value);
            Assert.True(cli.GetStringProperty("ZORDER", "C", ref value));
            Assert.Equal("3", value);
        }

        [Fact]
        public void IncludesFollowBuildTypeAndMinVersion()
        {
            // Only the first include applies at version 1.0; at 2.0 the MinVersion one is kept as
            // well, while the 'Other' one stays out.
            Write("ZINCLUDE", "<Custom>"
                + "<xi:include href='CatalogResources/Dorribex/_M100_Base.xml' BuildType='SoMB' />"
                + "<xi:include href='CatalogResources/Dorribex/_M200_Base.xml' BuildType='Other' />"
                + "<xi:include href='CatalogResources/Dorribex/_M200_Base.xml' MinVersion='2.0' /></Custom>");

            var bases = custom.LoadCustomDevice(CatalogVersion, "ZINCLUDE").Custom.Elements("MemoryManagement");
            Assert.Equal(new[] { "2000" }, bases.Select(b => b.Element("MemoryWordsMax").Value));
            bases = custom.LoadCustomDevice(new Version(2, 0), "ZINCLUDE").Custom.Elements("MemoryManagement");
            // Kept includes appear in document order, so the first base comes first.
            Assert.Equal(new[] { "2000", "8000" }, bases.Select(b => b.Element("MemoryWordsMax").Value));
        }

        [Fact]
        public void TooDeepIncludeOrNewerDeviceFailsAndIsLeftOutOfTheCatalog()
        {
            // ZLOOP includes its own file, so expansion can only end at the nesting limit.
            var loop = Write("ZLOOP", "<Custom><xi:include href='CatalogResources/Dorribex/ZLOOP.xml' /></Custom>");
            // The extra root attribute makes the device need catalog 1.1, which 1.0 rejects and
            // 1.1 accepts.
            var newer = Write("ZNEWER", string.Empty, " MinVersion='1.1'");

            Assert.Equal(loop, Assert.Throws<LoadFailedException>(() => custom.LoadCustomDevice(CatalogVersion, "ZLOOP")).Message);
            Assert.Equal(newer, Assert.Throws<LoadFailedException>(() => custom.LoadCustomDevice(CatalogVersion, "ZNEWER")).Message);
            Assert.NotNull(custom.LoadCustomDevice(new Version(1, 1), "ZNEWER"));

            // A fresh catalog loads the folder now; the two failing files are logged and left out
            // while the rest still load.
            var catalog = new CatalogueService(CatalogVersion);
            Assert.Null(catalog.GetCatalogueItem("ZLOOP"));
            Assert.Null(catalog.GetCatalogueItem("ZNEWER"));
            Assert.NotNull(catalog.GetCatalogueItem("TM200C24T"));
        }

        private static void Register(ICatalogueService catalogue)
        {
            var locator = new CatalogLocator(catalogue);
            // The lambda hands back the same locator on every call, and the provider is global, so
            // this replaces the catalog for every later lookup.
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Writes a PLC description beside the shipped catalog, removed again after the test.
        /// </summary>
        private string Write(string name, string content, string rootAttributes = "")
        {
            // Test names have no leading underscore, so CatalogueService treats the file as a
            // device.
            var path = Path.Combine(CatalogFolder, name + ".xml");
            // The root declares the xi prefix so content can hold includes; rootAttributes is
            // placed inside the start tag and must begin with a space.
            File.WriteAllText(path, "<Device Kind='PLC' xmlns:xi='http://www.w3.org/2001/XInclude'" + rootAttributes + ">"
                + "<Identification><Id>Z 1</Id></Identification><Informations><Name>" + name + "</Name></Informations>" + content + "</Device>");
            writtenFiles.Add(path);
            return path;
        }

        private sealed class CatalogLocator : ServiceLocatorImplBase
        {
            private readonly ICatalogueService catalogue;

            public CatalogLocator(ICatalogueService catalogue)
            {
                this.catalogue = catalogue;
            }

            /// <summary>
            /// Ignores type and key and always returns the one catalogue.
            /// </summary>
            protected override object DoGetInstance(Type serviceType, string key)
            {
                return catalogue;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return new[] { catalogue };
            }
        }
    }
}
