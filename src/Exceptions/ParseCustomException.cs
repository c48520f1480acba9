using System;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog.Exceptions
{
    /// <summary>
    /// A catalog value could not be converted to the type asked for.
    /// </summary>
    [Serializable]
    public class ParseCustomException : Exception
    {
        public ParseCustomException()
        {
        }

        public ParseCustomException(string message)
            : base(message)
        {
        }
    }
}
