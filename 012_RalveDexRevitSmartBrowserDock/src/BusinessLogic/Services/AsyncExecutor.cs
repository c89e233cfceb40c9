/*
 * Runs actions on Revit's Idling event, where a UIApplication is available to them. Execute queues
 * an action unless an equal delegate is already waiting, and each Idling callback runs at most one
 * queued action, so a backlog drains one action per idle cycle.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RalveDex.Revit.SmartBrowserDock.Common.Executer;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Services
{
    public class AsyncExecutor : IAsyncExecutor
    {
        public Queue<Action<UIApplication>> _tasks;

        public AsyncExecutor(UIControlledApplication uiControlledApp)
        {
            uiControlledApp.Idling += OnIdling;
            _tasks = new Queue<Action<UIApplication>>();
        }

        public UIApplication UIApp
        {
            get;
            private set;
        }

        public void Execute(Action<UIApplication> action)
        {
            lock (_tasks)
            {
                if (!_tasks.Contains(action))
                {
                    _tasks.Enqueue(action);
                }
            }
        }


        void OnIdling(object sender, IdlingEventArgs e)
        {
            var uiApp = (UIApplication)sender;
            // UIApp stays null until the first Idling event arrives.
            UIApp = uiApp;

            try
            {
                lock (_tasks)
                {
                    if (_tasks.Count > 0)
                    {
                        // The action runs while the lock is held, so Execute calls from other
                        // threads wait for it; it is dequeued before it runs, so an exception is
                        // swallowed and the action is not retried.
                        _tasks.Dequeue()(uiApp);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
