/*
 * Holds one Pto element's Type and Index and its seven I/O mappings as
 * PtoIoMappingCollection.Parse fills them; a mask attribute missing from the element yields a
 * mapping whose Mask is 0xFF.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// The I/O mapping of one pulse train output of a PLC.
    /// </summary>
    public class PtoMapping
    {
        public PtoTypeEnum Type { get; set; }

        /// <summary>
        /// Read from the Index attribute as an int.
        /// </summary>
        public int Index { get; set; }

        public IoMapping RefInputMapping { get; set; }

        public IoMapping ProbeInputMapping { get; set; }

        public IoMapping ZPhaseInputMapping { get; set; }

        public IoMapping PulseDirectionFirstOutputMapping { get; set; }

        public IoMapping PulseDirectionSecondOutputMapping { get; set; }

        public IoMapping CwCcwFirstOutputMapping { get; set; }

        public IoMapping CwCcwSecondOutputMapping { get; set; }
    }
}
