using System;
using System.Collections;
using System.Collections.Generic;
using RalveDex.Utilities.Extensions;

namespace RalveDex.Repository.Common
{
    /// <summary>
    /// Implementaion of Maybe monad.
    /// </summary>
    public class Maybe<T> : IEnumerable<T>
    {
        /// <summary>
        /// Holds zero or one item; enumerating the Maybe walks this list, so foreach runs its body
        /// once for Some and never for None.
        /// </summary>
        private IList<T> _item;

        private Maybe(IList<T> item)
        {
            _item = item;
        }

        public T Value
        {
            get
            {
                T value = default(T);
                // The list holds at most one element (Some and None only build arrays of length
                // one or zero), so this loop yields that element or default(T) when empty.
                _item.ForEach(v => { value = v; });
                return value;
            }
        }

        public bool HasValue => _item.Count > 0;

        public void Do(Action<T> action)
        {
            _item.ForEach(action);
        }

        /// <summary>
        /// Execute this block when a Nothing instance is encountered.
        /// </summary>
        public void WhenNoneDo(Action action)
        {
            if (_item.Count == 0) action();
        }

        #region static members

        /// <summary>
        /// Wraps a value with a Maybe monad.
        /// 
        /// If the wrapped value is null a Nothing instance is returned, 
        /// otherwise the value gets wrapped in a Something instance and is returned.
        /// </summary>
        /// <param name="value">value to wrap</param>
        /// <returns>Returns either a Something or Nothing instance.</returns>
        public static Maybe<T> Some(T value)
        {
            // A null argument gives None rather than a Some holding null, so HasValue is true only
            // for a non-null value.
            if (value != null) return new Maybe<T>(new[] {value});
            return None();
        }

        /// <summary>
        /// Initializes an empty Nothing instance.
        /// </summary>
        public static Maybe<T> None()
        {
            return new Maybe<T>(new T[] { });
        }
        #endregion

        public IEnumerator<T> GetEnumerator()
        {
            return _item.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _item.GetEnumerator();
        }
    }
}
