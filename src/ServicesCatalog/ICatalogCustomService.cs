using System;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// Loads device descriptions and their detail values from the catalog files.
    /// </summary>
    public interface ICatalogCustomService
    {
        Device LoadCustomDevice(Version catalogVersion, string referencePlc);

        string LoadValue(Version catalogVersion, string referencePlc, DetailFields propertyName);
    }
}
