/*
 * Reads the citizen count saved under "NormalNumber" and shows one of three result objects with a
 * matching sound. It returns to Title 3 seconds after a click or touch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ResultManager : MonoBehaviour {

	public GameObject perfectClear;		// 人数 7以上
	public GameObject clear;			// 人数 4以上 6以下
	public GameObject badend;			// 人数 3以下

	public AudioSource normalEnd;
	public AudioSource badEnd;

	// Use this for initialization
	void Start () 
	{
		// Thresholds: 7 or more is perfectClear, 4 to 6 clear, 3 or less badend, so each count
		// hits exactly one branch; a missing key reads as 0 and gives badend.
		if(PlayerPrefs.GetInt("NormalNumber") >= 7)
		{
			normalEnd.Play ();
			perfectClear.SetActive (true);
			clear.SetActive (false);
			badend.SetActive (false);
		}
		else if(3 < PlayerPrefs.GetInt("NormalNumber") && PlayerPrefs.GetInt("NormalNumber") <= 6)
		{
			normalEnd.Play ();
			perfectClear.SetActive (false);
			clear.SetActive (true);
			badend.SetActive (false);
		}
		else if(PlayerPrefs.GetInt("NormalNumber") <= 3)
		{
			badEnd.Play ();
			perfectClear.SetActive (false);
			clear.SetActive (false);
			badend.SetActive (true);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetButton ("Fire1") || Input.touchCount > 0)
		{
			StartCoroutine (SceneChange ());
		}
	}

	IEnumerator SceneChange()
	{
		yield return new WaitForSeconds (3.0f);
		SceneManager.LoadScene("Title");
		Application.LoadLevel ("Title");
	}
}
