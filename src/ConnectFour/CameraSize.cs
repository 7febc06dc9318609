/*
 * Makes the camera orthographic and each frame sizes it so the GameController's rows plus two fit
 * vertically.
 */
using UnityEngine;

namespace ConnectFour {

	public class CameraSize : MonoBehaviour {

		private Camera cam;

		private void Awake() {
			cam = GetComponent<Camera>();
			cam.orthographic = true;
		}

		private void LateUpdate() {
			float height = GameObject.Find("GameController").GetComponent<GameController>().numRows + 2f;
			cam.orthographicSize = height / 2f;
		}
	}
}
