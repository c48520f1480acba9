namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// Detail fields of a device, named as the attributes of its Details element.
    /// </summary>
    public enum DetailFields
    {
        DigitalInputs,
        DigitalOutputs,
        AnalogInputs,
        AnalogOutputs,
        SerialLines,
        Ethernet,
        CartridgeSlots,
        HighSpeedCounters,
        PulseTrainsOutput,
        PulseTrainsOutputFrequency
    }
}
