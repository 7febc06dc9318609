using UnityEngine;

public class LevelNum : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		// Shows the free-play level, counted from one, out of 60.
		GUI.Label(new Rect(10,10, Screen.width/2, Screen.height/2), PlayerPrefs.GetInt("currentLevel") + 1 + " / 60");
	}
}
