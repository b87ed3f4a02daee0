/*
 * Caches one component of type T in a static field. The field is filled by a scene search on first
 * Instance access, or by EnsureInstance if nothing is cached yet.
 */
using UnityEngine;

namespace MivaNia.Util {

    public class UnitySingleton<T>
        : MonoBehaviour
            where T : Component {

        static T _instance;

        public static T Instance
        {
            get
            {
                // Casting to object compares the raw reference and skips Unity's destroyed-object
                // equality. A destroyed cached instance therefore does not trigger a new search.
                if ((object)_instance == null) {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        public static void EnsureInstance(T c) {
            if ((object)_instance == null) {
                _instance = c;
            }
        }
    }
}
