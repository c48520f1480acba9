namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Kind of pulse train output.
    /// </summary>
    public enum PtoTypeEnum
    {
        PTO
    }
}
