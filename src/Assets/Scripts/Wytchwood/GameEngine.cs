/*
 * Persistent bootstrap singleton. Awake keeps the first instance across scene loads and creates
 * the save and preferences managers. It also spawns the Engine prefab if no Engine is in the
 * scene. A duplicate returns early and does no setup. IsReady reports true only when all three
 * services exist and report ready. User changes are forwarded to the user, save and preferences
 * managers in that order.
 */
using UnityEngine;
using Wytchwood;
using MBEvents;

namespace Wytchwood
{
    public class GameEngine : MonoBehaviourSingleton<GameEngine>
    {
        public Engine EnginePrefab;

        [HideInInspector]
        public bool PlayerEngaged { get; set; }

        /// <summary>
        /// Returns false so that a second instance is flagged as a duplicate instead of raising an
        /// error.
        /// </summary>
        protected override bool ThrowErrorOnNewInstance
        {
            get
            {
                return false;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Stops a duplicate from creating the managers a second time.
            if (isDuplicate)
            {
                return;
            }

            DontDestroyOnLoad(gameObject);

            PlayerEngaged = false;

            CreateUserManager();
            CreateSaveManager();
            CreatePreferencesManager();
            if (FindObjectOfType<Engine>() == null)
            {
                Instantiate(EnginePrefab.gameObject);
            }
        }

        void Start()
        {
            // The listener is added in Start, after Awake has made sure an Engine object exists.
            Engine.Instance.Event_UserEngaged.AddListener(EngineEvent_UserEngaged);
        }

        void Update()
        {

        }

        /// <summary>
        /// This path logs that there is no manager and leaves it null, so Init is never called.
        /// </summary>
        void CreateUserManager()
        {
            UserManager manager = null;
            Debug.Log("No UserManager for this platform");
            manager = null;
            if (manager != null)
            {
                manager.Init();
            }
        }

        void CreateSaveManager()
        {
            SaveManager manager = null;
            Debug.Log("Creating PCSaveManager");
            manager = new PCSaveManager();
            if (manager != null)
            {
                manager.Init();
            }
            else
            {
                Debug.LogError("The current platform does not have a save manager implemented");
            }
        }

        void CreatePreferencesManager()
        {
            new PreferencesManager();
        }

        public bool IsReady()
        {
            // The null checks come first so the readiness calls below never run on a missing
            // service.
            if (SaveManager.Instance == null ||
                PreferencesManager.Instance == null ||
                Engine.Instance == null)
            {
                return false;
            }

            return SaveManager.Instance.IsReady() &&
                PreferencesManager.Instance.IsReady() &&
                Engine.Instance.IsReady;
        }

        public void RemoveCurrentUser()
        {
            UserManager.Instance.RemoveCurrentUser();
            SaveManager.Instance.RemoveCurrentUser();
            PreferencesManager.Instance.RemoveCurrentUser();
        }

        public void ChangeUser(ulong userId)
        {
            UserManager.Instance.ChangeUser(userId);
            SaveManager.Instance.ChangeUser(userId);
            PreferencesManager.Instance.ChangeUser(userId);
        }

        void EngineEvent_UserEngaged()
        {
            PlayerEngaged = true;
        }

        void OnApplicationQuit()
        {
        }
    }
}
