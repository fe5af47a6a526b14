/*
 * Asset holding an ordered list of LevelData levels.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelDataBase : ScriptableObject {
	public List<LevelData> lvls;
}
