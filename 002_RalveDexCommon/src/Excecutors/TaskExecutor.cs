using System;

namespace RalveDex.Common.Excecutors.AppDomainBasedStatic
{
    /// <summary>
    /// Registers, under a key in the application domain, the method that queues work for the
    /// host's modeless executor, so every add-in of the session queues its work the same way.
    /// </summary>
    public static class TaskExecutor
    {
        public static void SetModellesTaskExecutor(Action<Action> enqueueTask, string key) => AppDomain.CurrentDomain.SetData(key, enqueueTask);
    }
}
