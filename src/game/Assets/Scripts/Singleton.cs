/*
 * Gives each type T one shared instance, fetched from InstanceController on first use and cached.
 * A null result is looked up again on the next access.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (InstanceController.GetInstance(typeof(T)) as T);
            }

            return _instance;
        }
    }
}
