using UnityEngine;

namespace Trigger
{
	public abstract class Service<T> : MonoBehaviour where T : Service<T>
	{
		static T _instance;

		bool _initialized;

		public static T I {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
				}
				_instance.Initialize();
				return _instance;
			}
		}

		protected void Awake()
		{
			Initialize();
		}

		void Initialize()
		{
			if (!_initialized) {
				_initialized = true;
				InitService();
			}
		}

		protected virtual void InitService()
		{
		}
	}
}
