/*
 * Holds zero or one value of T in a small array as an optional result that can be tested, acted on
 * or enumerated. Some turns null into None, so a held value is never null, and foreach or LINQ see
 * zero or one element.
 */
namespace RalveDex.CollectionExtensions
{
    using RalveDex.Utilities.Extensions;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class Maybe<T> :IEnumerable<T>
    {
        private IList<T> _item;

        private Maybe(IList<T> item)
        {
            _item = item;
        }

        public T Value
        {
            get
            {
                // When empty, this gives default(T), such as null or 0, so check HasValue when
                // that could be a real value.
                T value = default(T);
                _item.ForEach((v) =>
                {
                    value = v;
                });

                return value;
            }
        }
        public bool HasValue
        {
            get 
            { 
                return _item.Count > 0; 
            }
        }

        public void Do(Action<T> action)
        {
            // The action runs only when a value is held.
            _item.ForEach(action);
        }

        public void WhenNoneDo(Action action)
        {
            if (_item.Count == 0)
            {
                action();
            }
        }

        public static Maybe<T> Some(T value)
        {
            if (value != null)
            {
                return new Maybe<T>(new T[] { value });
            }
            else
            {
                return None();
            }
        }

        public static Maybe<T> None()
        {
            return new Maybe<T>(new T[0]);
        }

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
