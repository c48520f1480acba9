namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// The I/O bit that a pulse train function uses.
    /// </summary>
    public class IoMapping
    {
        /// <summary>
        /// Mask of the I/O bit; 0xFF when the function uses none.
        /// </summary>
        public byte Mask { get; set; }
    }
}
