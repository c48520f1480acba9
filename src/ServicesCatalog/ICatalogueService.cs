using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// The device catalog, as the business services read it.
    /// </summary>
    public interface ICatalogueService
    {
        /// <summary>
        /// Full path of the catalog resources folder.
        /// </summary>
        string AbsoluteCatalogPath { get; }

        /// <summary>
        /// Catalog resources folder, relative to the application folder.
        /// </summary>
        string CatalogResourcesPath { get; }

        /// <summary>
        /// Device description folder, relative to the catalog resources folder.
        /// </summary>
        string DeviceDescriptionFilePath { get; }

        /// <summary>
        /// Returns the device whose default name is the reference, or null.
        /// </summary>
        Device GetCatalogueItem(string reference);

        IEnumerable<Device> GetCatalogueCPUItems();

        IEnumerable<Device> GetCatalogueOptionItems();

        IEnumerable<Device> GetCatalogueCartridgeItems();

        IEnumerable<Device> GetCatalogueModuleItems();
    }
}
