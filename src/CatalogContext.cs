/*
 * Holds one static flag shared across the whole application domain.
 */
namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog
{
    public static class CatalogContext
    {
        /// <summary>
        /// Starts false until some caller sets it.
        /// </summary>
        public static bool ActivateDragAndDrop { get; set; }
    }
}
