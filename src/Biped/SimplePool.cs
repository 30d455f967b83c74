/*
 * Reuses objects of type T. Get hands out a released item when one is stored and otherwise asks
 * the generator for a new one, while Release runs the resetter and stores the item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class SimplePool<T> where T : class
    {
        private List<T> _objectList;
        private Func<T> _generator;
        private Action<T> _initializer;
        private Action<T> _resetter;
        public SimplePool(Func<T> objectGenerator, Action<T> objectInitializer, Action<T> objectResetter)
        {
            _objectList = new List<T>();
            _generator = objectGenerator;
            _initializer = objectInitializer;
            _resetter = objectResetter;
        }
        public T Get()
        {
            T returnItem;
            if (_objectList.Count > 0)
            {
                returnItem = _objectList[0];
                // Only reused items pass through the initializer; new ones from the generator do
                // not. Release does not check for duplicates, so an item released twice is handed
                // out twice.
                _initializer(returnItem);
                _objectList.RemoveAt(0);
            }
            else
            {
                returnItem = _generator();
            }
            return returnItem;
        }
        public void Release(T releaseItem)
        {
            _resetter(releaseItem);
            _objectList.Add(releaseItem);
        }
    }
}
