namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// Identification of a device: the family and the type code in hex, space separated.
    /// </summary>
    public class DeviceIdentification
    {
        public string Id { get; set; }
    }
}
