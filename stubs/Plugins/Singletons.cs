// Stands in for the plug-ins' singleton bases: SA_Singleton and ISN_Singleton (a MonoBehaviour found
// in the scene or made on first use) and NonMonoSingleton (a plain class made on first use).
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	private static T _instance = null;

	/// <summary>
	/// The live instance: the cached one, else one found in the scene, else a new GameObject named
	/// after T holding a new T. A destroyed instance compares equal to null and is looked up again.
	/// </summary>
	public static T Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<T>();
				if(_instance == null) {
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	public static T instance {
		get {
			return Instance;
		}
	}
}

public abstract class ISN_Singleton<T> : SA_Singleton<T> where T : MonoBehaviour {
}

public abstract class NonMonoSingleton<T> where T : class, new() {

	private static T _instance = null;

	public static T Instance {
		get {
			if(_instance == null) {
				_instance = new T();
			}
			return _instance;
		}
	}
}
