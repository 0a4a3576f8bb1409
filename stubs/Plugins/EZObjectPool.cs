// Stands in for the object pool plug-in (EZObjectPools.EZObjectPool): inactive clones of a template
// kept under the pool and handed out one at a time; shared pools are found by name in SharedPools.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools {

	public class EZObjectPool : MonoBehaviour {

		public static Dictionary<string, EZObjectPool> SharedPools = new Dictionary<string, EZObjectPool>();

		public GameObject Template;
		public string PoolName;
		public int PoolSize;
		public bool Shared;
		public bool InstantiateOnAwake;
		public bool AutoResize;

		public List<GameObject> ObjectList { get; private set; } = new List<GameObject>();

		void Awake() {
			if(Shared) {
				SharedPools[PoolName] = this;
			}
			if(InstantiateOnAwake) {
				InstantiatePool();
			}
		}

		void OnDestroy() {
			EZObjectPool pool;
			if(Shared && SharedPools.TryGetValue(PoolName, out pool) && pool == this) {
				SharedPools.Remove(PoolName);
			}
		}

		public void InstantiatePool() {
			if(Shared) {
				SharedPools[PoolName] = this;
			}
			for(int i = 0; i < PoolSize; i++) {
				AddObject();
			}
		}

		public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj) {
			obj = ObjectList.Find(o => o != null && !o.activeSelf);
			if(obj == null && AutoResize) {
				obj = AddObject();
			}
			if(obj == null) {
				return false;
			}

			obj.transform.position = pos;
			obj.transform.rotation = rot;
			obj.SetActive(true);
			return true;
		}

		public bool TryGetNextUIObject(Vector3 pos, Quaternion rot, out GameObject obj) {
			return TryGetNextObject(pos, rot, out obj);
		}

		public int ActiveObjectCount() {
			return ObjectList.FindAll(o => o != null && o.activeSelf).Count;
		}

		public void ClearPool() {
			foreach(GameObject obj in ObjectList) {
				if(obj != null) {
					Destroy(obj);
				}
			}
			ObjectList.Clear();
		}

		private GameObject AddObject() {
			GameObject obj = Instantiate(Template);
			obj.SetActive(false);
			obj.transform.SetParent(transform);
			ObjectList.Add(obj);
			return obj;
		}
	}
}
