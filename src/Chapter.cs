/*
 * Sets each child LevelButton's state and stars from the saved level strings whenever the chapter
 * is enabled, unless numChapter is negative. A level is locked, unlocked, or lastUnlocked when it
 * is unlocked but the next one is not; the tutorial chapter 0 has no stars.
 */
using UnityEngine;

// Un chapitre de niveaux : donne à chaque LevelButton enfant son état et ses étoiles
public class Chapter : MonoBehaviour {
	public int numChapter;
	public LevelDataBase pack;

	void OnEnable () {
		if (numChapter > -1) {
			updateLevelsStates (numChapter);
		}
	}

	public void updateLevelsStates (int chapter) {
		foreach (Transform child in transform) {
			LevelButton btn = child.GetComponent<LevelButton> ();
			int n = btn.levelNum;
			bool unlocked, nextUnlocked;
			bool star1 = false, star2 = false, star3 = false;
			if (chapter == 0) { // tuto : "FF" = commencé, fini
				unlocked = Prefs.Instance.pref_tutosData [n] [0] == 'T';
				nextUnlocked = Prefs.Instance.pref_tutosData [n + 1] [0] == 'T';
			} else { // "FFFF" = débloqué, étoiles temps, coups, undo
				// There are ten levels per chapter, numbered from 1, so chapter 2 level 3 reads
				// index 12.
				int idx = (chapter - 1) * 10 + n - 1;
				string data = Prefs.Instance.pref_levelsData [idx];
				unlocked = data [0] == 'T';
				nextUnlocked = Prefs.Instance.pref_levelsData [idx + 1] [0] == 'T';
				star1 = data [1] == 'T';
				star2 = data [2] == 'T';
				star3 = data [3] == 'T';
			}
			LevelButton.LevelStates state = LevelButton.LevelStates.locked;
			if (unlocked) {
				state = nextUnlocked ? LevelButton.LevelStates.unlocked : LevelButton.LevelStates.lastUnlocked;
			}
			btn.updateState (state, star1, star2, star3);
		}
	}
}
