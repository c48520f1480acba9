/*
 * Declares reference-keyed lookups that hand results back through ref parameters and report
 * through their bool result whether an answer was found; callers read the ref value only after
 * true.
 */
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// Device properties by reference, for the command line callers.
    /// </summary>
    public interface ICliCatalogService
    {
        void GetAbsoluteCatalogPath(ref string catalogPath);

        bool GetStringProperty(string reference, string property, ref string value);

        bool GetUshortProperty(string reference, string property, ref ushort value);

        bool GetBoolProperty(string reference, string property, ref bool value);

        bool GetIntProperty(string reference, string property, ref int value);

        bool GetUlongProperty(string reference, string property, ref uint value);

        bool GetEquipIds(string equipType, ref string[] references);

        /// <summary>
        /// typeValue is the numeric type code; the tests find TM200C24T by 0x2C2 among PLC devices.
        /// </summary>
        bool LookupDevice(string equipType, ushort typeValue, ref string device);

        bool IsValidDeviceType(ushort typeValue, Device device, string typeNodeName, bool isCpu = false);
    }
}
