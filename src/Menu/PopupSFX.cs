/*
 * A component whose Start, Update, OnEnable and OnDisable bodies are all empty.
 */
using UnityEngine;

public class PopupSFX : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
}
