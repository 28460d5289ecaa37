/*
 * Spawns NormalMax citizens and AbNormalMax strange ones at random points within x -6 to 3.8 and y
 * -4.5 to 4.5. Each frame it then handles clicks and touches and checks for the end of the round.
 * Once isGameOver is set, its Update returns early and the controllers freeze, so the ending
 * coroutine starts once. That coroutine saves the citizen count under "NormalNumber" for
 * ResultManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour 
{
	public GameObject normal;
	public GameObject abnormal;
	public GameObject areaRing;
	public GameObject effect;

	public NormalController nc;
	public UIScript uis;
	public int NormalMax;	// 最大生成人数
	public int AbNormalMax;	// 最大生成人数
	public float attractArea;	// 引き寄せる範囲
	float angle;

	public bool isGameOver;

	public AudioSource effectSE;

	/// <summary>
	/// Frames since the last accepted tap, used by OneTouch to space taps apart.
	/// </summary>
	float touchCnt = 0;

	/// <summary>
	/// Frames a touch has been held without a break; reset to 0 on release.
	/// </summary>
	float holdTouchCnt = 0;

	// Use this for initialization
	void Start () 
	{
		isGameOver = false;
		for (int i = 0; i < NormalMax; i++)
		{
			GameObject normalPlayer = Instantiate (normal, new Vector2 (Random.Range(-6.0f, 3.8f), Random.Range(-4.5f,4.5f)), Quaternion.identity);
			// nc is left pointing at the last citizen spawned, whose speed AttractNomal applies to
			// every pulled object.
			nc = normalPlayer.GetComponent<NormalController> ();
			nc.isInvisible = false;
		}
		for (int i = 0; i < AbNormalMax; i++)
		{
			Instantiate (abnormal, new Vector2 (Random.Range(-6.0f, 3.8f), Random.Range(-4.5f,4.5f)), Quaternion.identity);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isGameOver == true)
		{
			return;
		}
		UserInput ();
		SceneChanger ();

		touchCnt++;

		if (Input.touchCount > 0)
		{
			holdTouchCnt++;
		}
		else
		{
			holdTouchCnt = 0;
		}
	}

	void SceneChanger()
	{
		
		// Remaining time is an integer, so this fires once it reaches 0; all three endings take
		// the same path.
		if (uis.getRemainingTime () <= 0.01)
		{
			isGameOver = true;
			StartCoroutine (SceneChange ());
		}
		else if (uis.getNormalNumber () == 0 && uis.getAbnormalNumber () == 0)
		{
			isGameOver = true;
			StartCoroutine (SceneChange ());
		}
		else if(uis.getAbnormalNumber () == 0)
		{
			isGameOver = true;
			StartCoroutine (SceneChange ());
		}
			
	}

	/// <summary>
	/// 左クリックで異常、と復帰
	/// 右クリックで仲間を引き寄せる機能
	/// </summary>
	void UserInput()
	{
		// A left click or spaced tap recovers a strange one. Otherwise a right-button hold or a
		// touch held more than 30 frames pulls citizens, and with neither the ring is hidden.
		if (Input.GetButtonDown ("Fire1") || OneTouch ())
		{
			RecoverAbnormal (getClickObject());
		}
		else if (Input.GetMouseButton (1) || holdTouchCnt > 30)
		{
			AttractNomal ();
		}
		else
		{
			areaRing.SetActive (false);
		}
	}


	/// <summary>
	/// クリックした異常人を普通人に戻す
	/// </summary>
	/// <param name="_abnormal">Abnormal.</param>
	void RecoverAbnormal(GameObject _abnormal)
	{
		if (!_abnormal)
		{
			return;
		}
		if (_abnormal.tag != "AbNormal") 
		{
			return;
		}
		Instantiate (normal, _abnormal.transform.position, Quaternion.identity);
		Instantiate (effect, _abnormal.transform.position, Quaternion.identity);
		Destroy (_abnormal);
	}

	/// <summary>
	/// クリックしたオブジェクトの取得
	/// </summary>
	/// <returns>The click object.</returns>
	GameObject getClickObject()
	{
		GameObject result = null;

		Vector2 tapPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Collider2D collition2d = Physics2D.OverlapPoint (tapPoint);

		if (collition2d)
		{
			result = collition2d.transform.gameObject ;
		}

		return result;
	}


	/// <summary>
	/// 右クリックで仲間を引き寄せる
	/// </summary>
	void AttractNomal()
	{
		Vector2 tapPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		areaRing.SetActive (true);
		areaRing.transform.position = tapPoint;
		GameObject[] nearnormal = GameObject.FindGameObjectsWithTag ("Normal");
		foreach (GameObject obj in nearnormal) 
		{
			float distance = Vector2.Distance (obj.transform.position, tapPoint);
			// Only citizens within attractArea of the pointer get a velocity aimed at it.
			if (distance < attractArea)
			{
				angle = Mathf.Atan2(tapPoint.y - obj.transform.position.y, tapPoint.x - obj.transform.position.x);
				obj.GetComponent<Rigidbody2D>().velocity = new Vector2(nc.speed * Mathf.Cos (angle), nc.speed * Mathf.Sin (angle)); 
			}
		}
	}

	/// <summary>
	/// GameOver後、リザルトへ画面遷移。遅延あり
	/// </summary>
	/// <returns>The change.</returns>
	IEnumerator SceneChange()
	{
		// The count is saved before the 2-second wait, fixing the score at the moment the round
		// ended.
		PlayerPrefs.SetInt ("NormalNumber", uis.getNormalNumber ());
		yield return new WaitForSeconds (2.0f);
		SceneManager.LoadScene("Result");
		Application.LoadLevel ("Result");
	}

	bool OneTouch()
	{
		if (Input.touchCount > 0)
		{
			// touchCnt climbs each frame after UserInput and resets here, so a held touch yields a
			// tap at most every 31 frames.
			if (touchCnt > 30)
			{
				touchCnt = 0;
				return true;
			}
		}
		return false;
	}
}
