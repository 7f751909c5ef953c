using System.Collections.Generic;
using UnityEngine;
using Rewired;
namespace PrineVia
{
	/// <summary>
	/// Singleton that gets added to a scene by TBCameraRig. Controls most global managers.
	/// </summary> 
	public class TBManagers : MonoBehaviour
	{
		public static TBManagers instance;

		[HideInInspector]
		public TBSceneManager SceneManager;
		[HideInInspector]
		public TBTrackedDeviceManager TrackedDeviceManager;


		[HideInInspector]
		public TBInputManager InputManager;

		[HideInInspector]
		public TBAudioManager AudioManager;

		private List<MonoBehaviour> _instanceManagers;

		private void Awake()
		{
			// A second copy appears when a loaded scene brings its own rig. The surviving instance
			// rebuilds its per-scene managers, then this newcomer destroys itself, so only the
			// first, persistent object ever holds the singleton.
			if (instance != null)
			{
				Debug.Log("An instance of TBManagers already exists. Purging old managers and deleting the new instance");
				instance.Reset();

				Input.simulateMouseWithTouches = false;
				instance.SceneManager.OnNewLevelStart();

				Destroy(gameObject);

				return;
			}
			Shader.EnableKeyword("_USE_ENLIGHTEN");
			instance = this;
			//turn the simulate mouse off (for Cardboard compatibility)
			Input.simulateMouseWithTouches = false;
			// Super managers are parented under this object, so keeping it across loads is what
			// makes them persist.
			DontDestroyOnLoad(gameObject);

			// Must exist before AddSuperManagers and Initialize, because AddManager appends to it.
			_instanceManagers = new List<MonoBehaviour> ();
			// Settings come first: AddSuperManagers and AddManagers read controllerRequirements
			// from them.
			TBGameSettings.Initialize ();
			TBHashIDs.InitializeTBHashIDs ();

			AddSuperManagers ();
			Initialize ();
			// Runs one second after startup, and only from the first instance.
			Invoke ("StartupAnalyticsCall", 1.0f);

		}
		private void Initialize()
		{
			// Splash screens get no per-scene managers and no object culling.
			if (SceneManager.IsSplashScreen ()) {
				return;
			}
			//check if the global managers need to be re-added to this scene (some persist through scene changes)
			AddManagers ();
			//cull scene objects that are flagged to not render
			TBGameSettings.CullIncompatibleSceneObjects (FindObjectsOfType<TBCullObject>());
		}
		/// <summary>
		/// Adds a manager as a child of the Managers gameobject. 
		/// </summary>
		/// <returns>The manager.</returns>
		/// <param name="super">If the manager should persist through scene swaps.</param>
		/// <param name="instance">The reference to create the new manager from</param>
		/// <typeparam name="T">The manager's type.</typeparam>
		public MonoBehaviour AddManager<T>(bool super = false, T instance = null) where T : MonoBehaviour
		{
			GameObject managerObject;
			MonoBehaviour manager;
			//create a new manager if one wasn't passed in
			if (instance == null) {
				// typeof(T).ToString() gives the namespace-qualified name, trimmed below.
				managerObject = new GameObject (typeof(T).ToString ());
				manager = managerObject.AddComponent<T> ();
			} else { //otherwise use the one that was passed in
				managerObject = instance.gameObject;
				manager = instance;
				// A passed-in object belongs to the scene, so it is always tracked as a regular
				// manager and purged on reset.
				if (super) {
					Debug.LogWarning ("Trying to add scene instance of " + managerObject.name + " as a SuperManager. This is not allowed because multiple SuperManager copies of it would exist on multiple scene loads. Forcing it to be a regular manager...");
					super = false;
				}
			}
			//make's the manager object a child of Managers
			managerObject.transform.parent = gameObject.transform;
			//remove the namespace from the object name
			string name = managerObject.name;
			// For example, "PrineVia.TBSceneManager" becomes "TBSceneManager". Names without a dot
			// are kept as they are.
			int lastDot = name.LastIndexOf (".");
			if (lastDot >= 0) {
				managerObject.name = name.Substring (lastDot + 1);
			}
			//if we aren't persisting this manager through scene swaps, track it in case we have to remove it
			if (!super) {
				// Only per-scene managers go in this list; super managers are never purged.
				_instanceManagers.Add (manager);
			}
			return manager;
		}

		/// <summary>
		/// Adds superManagers that persist through scene swaps
		/// </summary>
		protected void AddSuperManagers()
		{	//Add the rewired input manager if we are using gamepad/remote
			if (TBGameSettings.controllerRequirements.gamepadSupported) {
				// Loaded by name from Resources and parented here so it persists with the other
				// super managers.
				GameObject rewired = Instantiate<GameObject> (Resources.Load ("Rewired Input Manager") as GameObject);
				rewired.transform.parent = transform;
			}
			// SceneManager must exist before Initialize runs, because Initialize calls
			// IsSplashScreen on it.
			SceneManager = this.AddManager<TBSceneManager> (true) as TBSceneManager;
			InputManager = this.AddManager<TBInputManager> (true) as TBInputManager;
			AudioManager = this.AddManager<TBAudioManager> (true) as TBAudioManager;
		}
		/// <summary>
		/// Adds managers that need to be refreshed on scene swaps
		/// </summary>
		protected void AddManagers()
		{//if this is a motion control game,check for input from controllers
			if (TBGameSettings.controllerRequirements.trackGamepad || TBGameSettings.controllerRequirements.motionControlSupported) {
				TrackedDeviceManager = this.AddManager<TBTrackedDeviceManager> () as TBTrackedDeviceManager;
			}
		}

		public T Get<T>() where T : MonoBehaviour
		{
			// Searches this object and its children, super and per-scene managers alike, and
			// returns the first match.
			T manager = gameObject.GetComponentInChildren<T> ();
			if (manager != null) {
				return manager;
			}
			Debug.Log ("Couldn't find a manager of type " + typeof(T).ToString () + "!");
			return null;
		}
		public void PurgeManagers()
		{
			if (_instanceManagers.Count == 0) {
				return;
			}
			for (int i = 0; i < _instanceManagers.Count; i++) {
				// Immediate destruction ensures that the old managers are gone before Initialize
				// adds their replacements in the same frame.
				DestroyImmediate (_instanceManagers [i].gameObject);
			}
			_instanceManagers.Clear ();
		}
		/// <summary>
		/// Purges the current managers and generates new ones
		/// </summary>
		public void Reset()
		{
			PurgeManagers ();
			Initialize ();
		}
		protected void StartupAnalyticsCall(){
			TBAnalytics.OnStartup ();
		}
	}
}
