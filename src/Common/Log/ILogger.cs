using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Log
{
    /// <summary>
    /// Interface object to send log
    /// </summary>
    public interface ILogger
    {
        void LogError(string message);

        void LogError(string message, Exception exception);
    }
}
