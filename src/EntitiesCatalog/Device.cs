using System.Collections.Generic;
using System.Xml.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// A device of the catalog, as loaded from its description file.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// PLC, Option, Cartridge or Module.
        /// </summary>
        public string Kind { get; set; }

        public DeviceIdentification Identification { get; set; }

        public DeviceInformations Informations { get; set; }

        public IDictionary<DetailFields, string> Details { get; set; }

        /// <summary>
        /// The Custom element of the description, includes expanded.
        /// </summary>
        public XElement Custom { get; set; }

        public IDictionary<string, string> ConfigurationStructure { get; set; }
    }
}
