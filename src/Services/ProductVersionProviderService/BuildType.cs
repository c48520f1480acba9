namespace JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService
{
    /// <summary>
    /// Build type of the product, which selects the catalog includes.
    /// </summary>
    public enum BuildType
    {
        SoMB
    }
}
