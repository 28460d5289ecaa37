using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Counts down the time limit and counts citizens, strange ones and statues each frame for display;
/// citizens and strange ones are counted again when GameManager reads them.
/// </summary>
public class UIScript : MonoBehaviour {
	public int TimeLimit;		//from Inspector

	public Text time;
	public Text normal;
	public Text abnormal;
	public Text jizo;

	public GameObject Player1;
	public GameObject Player2;
	public GameObject Player3;

	int gameTime;
	int remainingTime;

	int normalNum;
	int abnormalNum;
	int jizoNum;

	// Use this for initialization
	void Start () 
	{
		// gameTime counts frames, so remaining seconds assume 60 frames per second, e.g. limit 60
		// at frame 90 gives 59.
		remainingTime = TimeLimit - gameTime / 60;
	}

	// Update is called once per frame
	void Update () {
		Timer ();
		Normal ();
		AbNormal ();
		Jizo ();
		PlayerImageUpdate ();
	}

	void Timer()
	{
		// Stops at zero, so the remaining time never goes negative and GameManager sees exactly 0.
		if (remainingTime <= 0)
		{
			return;
		}

		gameTime++;
		remainingTime = TimeLimit - gameTime / 60;
		time.text = remainingTime.ToString() + "秒";
	}

	void Normal()
	{
		GameObject[] normalPlayer = GameObject.FindGameObjectsWithTag ("Normal");
		normalNum = normalPlayer.Length;
		normal.text = normalNum + "人";
	}

	void AbNormal()
	{
		GameObject[] abnormalPlayer = GameObject.FindGameObjectsWithTag ("AbNormal");
		abnormalNum = abnormalPlayer.Length;
		abnormal.text = abnormalNum + "人";
	}

	void Jizo()
	{
		GameObject[] jizoObj = GameObject.FindGameObjectsWithTag ("Jizo");
		jizoNum = jizoObj.Length;
		jizo.text = jizoNum + "人";
	}

	void PlayerImageUpdate()
	{
		if (normalNum >= 7)
		{
			Player1.SetActive(true);
			Player2.SetActive (false);
			Player3.SetActive (false);
		}
		else if(3 < normalNum && normalNum <= 6)
		{
			Player1.SetActive(false);
			Player2.SetActive (true);
			Player3.SetActive (false);
		}
		else if(normalNum <= 3)
		{
			Player1.SetActive(false);
			Player2.SetActive (false);
			Player3.SetActive (true);
		}
	}

	public int getRemainingTime()
	{
		return remainingTime;
	}

	public int getNormalNumber()
	{
		Normal ();
		return normalNum;
	}

	public int getAbnormalNumber()
	{
		AbNormal ();
		return abnormalNum;
	}
}
