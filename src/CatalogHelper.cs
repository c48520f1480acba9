using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog
{
    /// <summary>
    /// Reads the custom data and the detail fields of catalog devices.
    /// </summary>
    public static class CatalogHelper
    {
        /// <summary>
        /// Member of the custom data that maps the reflex outputs of the high speed counters.
        /// </summary>
        private const string ReflexOutputs = "ReflexOutputs";

        /// <summary>
        /// Returns the texts of every element name inside every element member of the custom data,
        /// in document order.
        /// </summary>
        public static IEnumerable<string> GetCustomDatas(XElement custom, string name, string member)
        {
            return from memberElement in custom.Elements()
                   where memberElement.Name.LocalName == member
                   from element in memberElement.Elements()
                   where element.Name.LocalName == name
                   select element.Value;
        }

        /// <summary>
        /// Returns the device's text for the field, or an empty string.
        /// </summary>
        public static string GetDetailFieldValue(Device device, DetailFields field)
        {
            string value;
            return device.Details.TryGetValue(field, out value) ? value : string.Empty;
        }

        public static int GetDigitalInputsNumber(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.DigitalInputs);
        }

        public static int GetDigitalOutputsNumber(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.DigitalOutputs);
        }

        public static int GetAnalogInputsNumber(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.AnalogInputs);
        }

        public static int GetAnalogOutputsNumber(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.AnalogOutputs);
        }

        public static int GetSerialLineNumber(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.SerialLines);
        }

        public static int GetCartridgeSlotNumber(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.CartridgeSlots);
        }

        public static int GetHscChannelNumber(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.HighSpeedCounters);
        }

        public static bool HasEthernet(Device device)
        {
            return GetDetailFieldNumber(device, DetailFields.Ethernet) > 0;
        }

        /// <summary>
        /// Returns the output index mapped to reflex output reflexOutputIndex of counter hscIndex, or
        /// null when the device maps none.
        /// </summary>
        public static int? GetHscReflexOutputMapping(Device device, int hscIndex, int reflexOutputIndex)
        {
            var elementName = string.Format(CultureInfo.InvariantCulture, "HSC{0}RFX{1}", hscIndex, reflexOutputIndex);
            int outputIndex;

            if (int.TryParse(GetCustomDatas(device.Custom, elementName, ReflexOutputs).FirstOrDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out outputIndex))
            {
                return outputIndex;
            }

            return null;
        }

        /// <summary>
        /// Reads a detail field as a number, 0 when the device has none.
        /// </summary>
        private static int GetDetailFieldNumber(Device device, DetailFields field)
        {
            int number;
            int.TryParse(GetDetailFieldValue(device, field), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            return number;
        }
    }
}
