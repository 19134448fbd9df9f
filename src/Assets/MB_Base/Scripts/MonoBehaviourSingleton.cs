namespace MBEvents
{
    using UnityEngine;

    // One live instance of T: Awake registers it, a second instance is a duplicate and destroys its GameObject.
    public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        // Found in the loaded objects when asked for before the instance's Awake.
        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<T>();
                return instance;
            }
        }

        protected virtual bool ThrowErrorOnNewInstance
        {
            get { return true; }
        }

        protected bool isDuplicate;

        protected virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                isDuplicate = true;
                if (ThrowErrorOnNewInstance)
                    Debug.LogError("A second instance of the singleton " + typeof(T).Name + " was created: " + name);
                Destroy(gameObject);
                return;
            }

            instance = this as T;
        }
    }
}
