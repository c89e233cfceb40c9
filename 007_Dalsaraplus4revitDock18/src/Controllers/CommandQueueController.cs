using System;
using System.Collections.Concurrent;

namespace Dalsara.plus4revitDock18.Controllers
{
    /// <summary>
    /// Work for the host's API, run in order when the host calls the add-in's external event,
    /// which a queued task raises.
    /// </summary>
    public static class CommandQueueController
    {
        public static ConcurrentQueue<Action> Tasks { get; } = new ConcurrentQueue<Action>();

        public static void EnqueueTask(Action task)
        {
            Tasks.Enqueue(task);
            ExternalEventsController.RaiseSimplyEvent();
        }

    }
}
