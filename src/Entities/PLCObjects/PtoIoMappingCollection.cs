using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// The pulse train output mappings of a PLC, read from the Pto elements of its custom data.
    /// </summary>
    public class PtoIoMappingCollection
    {
        /// <summary>
        /// Mask of an I/O that the mapping does not use.
        /// </summary>
        public const byte NotUsedMask = 0xFF;

        private const string HexaPrefix = "0x";

        public PtoIoMappingCollection()
        {
            PtoMappings = new List<PtoMapping>();
        }

        public IList<PtoMapping> PtoMappings { get; private set; }

        /// <summary>
        /// Adds one mapping per Pto element of the device's custom data.
        /// </summary>
        public void Parse(Device device)
        {
            foreach (XElement pto in device.Custom.Elements("Pto"))
            {
                PtoMappings.Add(new PtoMapping
                {
                    Index = (int)pto.Attribute("Index"),
                    Type = (PtoTypeEnum)Enum.Parse(typeof(PtoTypeEnum), (string)pto.Attribute("Type")),
                    RefInputMapping = ParseMapping(pto, "RefInputMask"),
                    ProbeInputMapping = ParseMapping(pto, "ProbeInputMask"),
                    ZPhaseInputMapping = ParseMapping(pto, "ZPhaseInputMask"),
                    PulseDirectionFirstOutputMapping = ParseMapping(pto, "PulseDirectionFirstOutputMask"),
                    PulseDirectionSecondOutputMapping = ParseMapping(pto, "PulseDirectionSecondOutputMask"),
                    CwCcwFirstOutputMapping = ParseMapping(pto, "CwCcwFirstOutputMask"),
                    CwCcwSecondOutputMapping = ParseMapping(pto, "CwCcwSecondOutputMask")
                });
            }
        }

        private static IoMapping ParseMapping(XElement pto, string maskAttribute)
        {
            var mask = (string)pto.Attribute(maskAttribute);

            return new IoMapping
            {
                Mask = mask == null ? NotUsedMask : byte.Parse(mask.Replace(HexaPrefix, string.Empty), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
            };
        }
    }
}
