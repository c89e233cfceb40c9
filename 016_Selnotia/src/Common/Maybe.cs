/*
 * Holds zero or one value in an array of length 0 or 1, so Do and enumeration run once or not at
 * all with no null check. Value gives default(T) when the array is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Selnotia.Common
{
    /// <summary>
    /// Zero or one value; Some(null) gives an empty one.
    /// </summary>
    public class Maybe<T> : IEnumerable<T>
    {
        private readonly T[] _item;

        private Maybe(T[] item)
        {
            _item = item;
        }

        public bool HasValue => _item.Length > 0;

        public T Value => HasValue ? _item[0] : default(T);

        public void Do(Action<T> action)
        {
            foreach (var v in _item) action(v);
        }

        /// <summary>
        /// A null value gives None, so when HasValue is true the value is never null.
        /// </summary>
        public static Maybe<T> Some(T value) => value != null ? new Maybe<T>(new[] { value }) : None();

        public static Maybe<T> None() => new Maybe<T>(new T[0]);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_item).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _item.GetEnumerator();
    }
}
