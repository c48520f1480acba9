using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log;
using JaldeMex.Automation.SoMachineBasic.Entities.Catalog;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog
{
    /// <summary>
    /// The catalog of the device description files shipped beside the application. The program
    /// that uses this library registers it with the service locator.
    /// </summary>
    public class CatalogueService : ICatalogueService
    {
        /// <summary>
        /// Interface object to send log
        /// </summary>
        private static readonly ILogger Logger = LoggerManager.Get<CatalogueService>();

        private readonly Version catalogVersion;

        /// <summary>
        /// Loaded on first use.
        /// </summary>
        private List<Device> devices;

        /// <param name="catalogVersion">Catalog version that the descriptions are loaded for</param>
        public CatalogueService(Version catalogVersion)
        {
            this.catalogVersion = catalogVersion;
        }

        public string AbsoluteCatalogPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CatalogResourcesPath); }
        }

        public string CatalogResourcesPath
        {
            get { return "CatalogResources"; }
        }

        public string DeviceDescriptionFilePath
        {
            get { return "Dorribex"; }
        }

        public Device GetCatalogueItem(string reference)
        {
            return Devices.FirstOrDefault(d => d.Informations.Name.Default == reference);
        }

        public IEnumerable<Device> GetCatalogueCPUItems()
        {
            return GetItems("PLC");
        }

        public IEnumerable<Device> GetCatalogueOptionItems()
        {
            return GetItems("Option");
        }

        public IEnumerable<Device> GetCatalogueCartridgeItems()
        {
            return GetItems("Cartridge");
        }

        public IEnumerable<Device> GetCatalogueModuleItems()
        {
            return GetItems("Module");
        }

        private IEnumerable<Device> GetItems(string kind)
        {
            return Devices.Where(d => d.Kind == kind);
        }

        private List<Device> Devices
        {
            get { return devices ?? (devices = LoadDevices()); }
        }

        /// <summary>
        /// Loads every description file of the catalog folder but the bases, whose names start with
        /// an underscore. A file that fails to load is logged and left out.
        /// </summary>
        private List<Device> LoadDevices()
        {
            var loaded = new List<Device>();
            var folder = Path.Combine(AbsoluteCatalogPath, DeviceDescriptionFilePath);

            foreach (var file in Directory.GetFiles(folder, "*.xml").Where(f => !Path.GetFileName(f).StartsWith("_", StringComparison.Ordinal)).OrderBy(f => f, StringComparer.Ordinal))
            {
                try
                {
                    var xmlDoc = XDocument.Load(file);
                    xmlDoc.ReplaceXIncludes(BuildType.SoMB, catalogVersion, 25);
                    loaded.Add(ProductsLoader.LoadDevice(xmlDoc, catalogVersion));
                }
                catch (Exception exception)
                {
                    Logger.LogError(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The device description {0} could not be loaded", file), exception);
                }
            }

            return loaded;
        }
    }
}
