using JaldeMex.Automation.SoMachineBasic.Entities.Common;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// Descriptive information of a device.
    /// </summary>
    public class DeviceInformations
    {
        /// <summary>
        /// The device reference.
        /// </summary>
        public LocalizedString Name { get; set; }
    }
}
