/*
 * Holds pump settings still to be built and pump instances ready to start.
 */
using System.Collections.Generic;

namespace MessageHandler.Runtime.AtomicProcessing
{
    public interface IManagePumps {
        IList<MessagePumpSettings> PumpsToCreate { get; set; }
        IList<IPumpMessages> PumpsToStart { get; set; }
    }
}
