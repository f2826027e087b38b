// Stand-in for Fast Shadows' FS_ShadowManager: the scene's one shadow manager object, made on first call.
using UnityEngine;

public class FS_ShadowManager : MonoBehaviour {
	static FS_ShadowManager manager;

	public static FS_ShadowManager Manager() {
		if (manager == null) manager = new GameObject("FS_ShadowManager").AddComponent<FS_ShadowManager>();
		return manager;
	}
}
