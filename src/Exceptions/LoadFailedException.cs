using System;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.Exceptions
{
    /// <summary>
    /// A device description could not be loaded.
    /// </summary>
    [Serializable]
    public class LoadFailedException : Exception
    {
        public LoadFailedException(string message)
            : base(message)
        {
        }
    }
}
