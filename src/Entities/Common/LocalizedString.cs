namespace JaldeMex.Automation.SoMachineBasic.Entities.Common
{
    /// <summary>
    /// A text with its default value.
    /// </summary>
    public class LocalizedString
    {
        public string Default { get; set; }
    }
}
