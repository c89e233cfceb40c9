/*
 * Adapts a delegate to IFactory<T, THeper>: Construct passes the helper straight to the function
 * given at construction. A null function is rejected up front, so Construct never calls a null
 * delegate.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common.Construction
{
    using System;
    using RalveDex.Repository.Data.Factory.Interfaces;

    public class QuickFactory<T, THeper> : IFactory<T, THeper>
    {
        private Func<THeper, T> _factoryMethod;
        public QuickFactory(Func<THeper, T> factoryMethod)
        {
            if (factoryMethod == null)
            {
                throw new ArgumentNullException("factoryMethod");
            }

            _factoryMethod = factoryMethod;
        }

        public T Construct(THeper helper)
        {
            return _factoryMethod(helper);
        }
    }
}
