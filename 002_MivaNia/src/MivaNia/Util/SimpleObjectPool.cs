/*
 * Keeps spare GameObjects in one stack per integer key, creating the stack on first use. A request
 * pops the most recently returned object, or gives null when that key's stack is empty; creating a
 * new object is then left to the caller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MivaNia.Util {

    public class SimpleObjectPool {

        Dictionary<int, Stack<GameObject>> pool;

        public SimpleObjectPool() {
            pool = new Dictionary<int, Stack<GameObject>>();
        }

        public GameObject RequestObject(int key) {
            return GetOrNull(GetStack(key));
        }

        /// <summary>
        /// The object is pushed as given; the pool does not deactivate, reset or check it.
        /// </summary>
        public void ReturnObject(int key, GameObject obj) {
            GetStack(key).Push(obj);
        }

        Stack<GameObject> GetStack(int key) {
            if (!pool.ContainsKey(key)) {
                pool.Add(key, new Stack<GameObject>());
            }
            return pool[key];
        }

        GameObject GetOrNull(Stack<GameObject> innerPool) {
            if (innerPool.Count > 0) {
                return innerPool.Pop();
            }
            return null;
        }
    }
}
