/*
 * On enable, gives every state object the sprite for type, then activates the first
 * GetNumReleaseByPart() of them and hides the rest.
 */
using UnityEngine;

public class PetrifState : MonoBehaviour {
	
	public GameObject[] states;
	public Sprite[] types;
	public int type;
	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnEnable()
	{
		for(int i = 0; i < states.Length; i++)
		{
			states[i].GetComponent<UnityEngine.UI.Image>().sprite = types[type];
			if(i < GetNumReleaseByPart())
			{
				states[i].SetActive(true);
			}
			else
			{
				states[i].SetActive(false);
			}
		}
	}
	
	
	/// <summary>
	/// Counts thresholds at or above percent: 63 down by 7 to 0 (type 3: 72 down by 8), so a
	/// percent of 50 yields 2.
	/// </summary>
	int GetNumReleaseByPart()
	{
		int num = 0;
		int percent = Prefs.Instance.pref_percentDivinitePetrif[type];
		int start = 100;
		for(int i = 0; i < 10; i++)
		{
			if(type == 3)
			{
				if(i == 0)
					start -= 28;
				else
					start -= 8;
			}
			else
			{
				if(i == 0)
					start -= 37;
				else
					start -= 7;
			}
			if(percent <= start)
				num = num+1;
		}
		return num;
	}
}
