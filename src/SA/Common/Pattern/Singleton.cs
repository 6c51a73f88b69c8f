/*
 * Lazy per-type singleton for components. Instance returns the cached object, or else the first
 * one found in the scene, or else a new GameObject named after the type's full name carrying a
 * fresh T. Once any instance is destroyed or the application quits, Instance returns null for the
 * rest of the run.
 */
using UnityEngine;

namespace SA.Common.Pattern {
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

		private static T _instance;
		private static bool applicationIsQuitting = false;
		
		public static T Instance {
			get {
				if (applicationIsQuitting) {
					return null;
				}
				
				
				if(_instance == null) {
					_instance = FindObjectOfType(typeof(T)) as T;
					
					
					//nothing was found, so just create an empty game object with T component
					if (_instance == null)	{
						_instance = new GameObject().AddComponent<T>();
						_instance.gameObject.name = _instance.GetType().FullName;
					} 
				} 
				
				
				return _instance;
			}
		}

		public static bool HasInstance {
			get {
				// Checks only the cached reference; it never searches for or creates an instance.
				return !IsDestroyed;
			}
		}

		public static bool IsDestroyed {
			get {
				if(_instance == null) {
					return true;
				}
				
				
				return false;
			}
		}
			
		protected virtual void OnDestroy() {
			
			_instance = null;
			applicationIsQuitting = true;
		}

		protected virtual void OnApplicationQuit() {
			
			_instance = null;
			applicationIsQuitting = true;
		}


		
	}
}
