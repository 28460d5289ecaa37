/*
 * SceneChange shows the synopsis, plays the button sound and arms Update; after that, a Fire1
 * press loads the Game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class TitleManager : MonoBehaviour {
	public AudioSource button;
	public GameObject Synopsis;
	private bool isSynopsis = false;

	void Start () {
		
	}

	void Update () 
	{
		if (!isSynopsis)
		{
			return;
		}
		if (Input.GetButtonDown ("Fire1"))
		{
			SceneManager.LoadScene ("Game");
			Application.LoadLevel ("Game");
		}
	}

	public void SceneChange()
	{
		isSynopsis = true;
		button.Play ();
		Synopsis.SetActive (true);
	}
}
