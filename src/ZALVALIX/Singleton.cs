using UnityEngine;

namespace ZALVALIX
{
    /// <summary>
    /// A scene's one behaviour of its kind; instance is set in Awake.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T instance { get; private set; }

        protected virtual void Awake()
        {
            instance = (T)this;
        }
    }

    /// <summary>
    /// A manager that lives across scenes; instance is the one set in Awake, or a new one on its own object.
    /// </summary>
    public class ManagerSingleton<T> : MonoBehaviour where T : ManagerSingleton<T>
    {
        static T _instance;

        public static T instance => _instance ?? new GameObject(typeof(T).Name).AddComponent<T>();

        protected virtual void Awake()
        {
            _instance = (T)this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
