/*
 * Animates the camera in two independent ways: the view angle (targetCam's local Euler angles) and
 * the zoom (cam's local position). Each moves linearly over time seconds as a coroutine. Starting
 * a new animation of the same kind stops the running one, and the new one starts from wherever the
 * old one left off.
 */
using System.Collections;
using UnityEngine;

// Anime la caméra : l'angle de vue (Level3D.targetCam) et le zoom (la caméra, enfant de targetCam)
public class CamAnim : MonoBehaviour {

	public Level3D lvl;
	public Transform cam;
	public float time = 0.5f;

	IEnumerator courView = null;
	IEnumerator courZoom = null;

	public void startAnimCamView(Vector3 euler) {
		if (courView != null) {
			StopCoroutine(courView);
		}
		StartCoroutine(courView = animView(euler));
	}

	public void startAnimCamZoom(Vector3 pos) {
		if (courZoom != null) {
			StopCoroutine(courZoom);
		}
		StartCoroutine(courZoom = animZoom(pos));
	}

	// écart d'angle le plus court, dans [-180, 180)
	static float deltaAngle(float from, float to) {
		// From 350 to 10: (-340 % 360 + 540) % 360 - 180 = 20. The camera turns +20° instead of
		// -340°.
		return ((to - from) % 360f + 540f) % 360f - 180f;
	}

	IEnumerator animView(Vector3 euler) {
		Vector3 from = lvl.targetCam.localEulerAngles;
		Vector3 delta = new Vector3(deltaAngle(from.x, euler.x), deltaAngle(from.y, euler.y), deltaAngle(from.z, euler.z));
		float startTime = Time.time;
		while (Time.time - startTime < time) {
			// The result is from plus a fraction of the shortest delta, so angles may pass outside
			// 0 to 360 mid-move. The final line sets the exact target.
			lvl.targetCam.localEulerAngles = from + delta * ((Time.time - startTime) / time);
			yield return null;
		}
		lvl.targetCam.localEulerAngles = euler;
		// Cleared so a later start does not try to stop a finished routine.
		courView = null;

		// fin du mouvement pendant une partie : on montre le HUD
		if (lvl.currentGame != null && lvl.canMove && !lvl.pause.activeSelf && !lvl.goodJob.activeSelf) {
			lvl.canShowInGame = true;
			lvl.inGame.SetActive(true);
		}
	}

	IEnumerator animZoom(Vector3 pos) {
		Vector3 from = cam.localPosition;
		float startTime = Time.time;
		while (Time.time - startTime < time) {
			cam.localPosition = from + (pos - from) * ((Time.time - startTime) / time);
			yield return null;
		}
		cam.localPosition = pos;
		courZoom = null;
	}
}
