/*
 * Contract for items identified by RefId that report whether they are started and complete.
 */
using System;

namespace obbeRa.Models.Interfaces
{
    public interface ICompletable
    {
        Guid RefId { get; }

        bool IsStarted { get; }

        bool IsComplete { get; }
    }
}
