/*
 * Moves one citizen on a random heading and turns it into the abnormal prefab when it touches an
 * object tagged "AbNormal". A newly started citizen is immune for its first 21 frames, and it
 * freezes once GameManager sets isGameOver.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NormalController : MonoBehaviour {
	public float speed = 2.0f;

	float dir;
	int counter;

	Rigidbody2D rb;
	private GameObject sprite;

	private GameManager gm;

	//　無敵状態の判別
	[SerializeField]
	public bool isInvisible;
	private int invisibleCnt;
	public GameObject abnormal;

	void Start()
	{
		isInvisible = true;
		dir = Random.Range (0, Mathf.PI * 2);
		rb = GetComponent<Rigidbody2D> ();
		sprite = transform.FindChild("NormalSprite").gameObject;
		gm = GameObject.Find("GameManager").GetComponent<GameManager>();
	}
	// Update is called once per frame
	void Update () {
		if(gm.isGameOver == true)
		{
			rb.velocity = new Vector2 (0, 0);
			return;
		}

		if (isInvisible == true)
		{
			invisibleCnt++;
		}
		// invisibleCnt passes 20 on the 21st immune frame, ending immunity.
		if (invisibleCnt > 20)
		{
			isInvisible = false;
			invisibleCnt = 0;
		}

		GetDirection (0.5f);
		// While the right button or a touch is held, velocity set by gathering is kept instead of
		// overwritten.
		if (!Input.GetMouseButton (1) && Input.touchCount == 0) 
		{
			rb.velocity = new Vector2 (speed * Mathf.Cos (dir), speed * Mathf.Sin (dir)); 
		} 

		if (rb.velocity.x > 0)
		{
			sprite.transform.rotation = Quaternion.Euler (0,180, 0);
		}
		else
		{
			sprite.transform.rotation = Quaternion.Euler (0, 0, 0); 
		}
	}

	/// <summary>
	/// ランダム方向を取る
	/// </summary>
	/// <param name="sec">1だったら一秒ごとに方向を変える</param>
	void GetDirection(float sec)
	{
		counter++;
		// With sec 0.5 the limit is 30 frames, so a new heading is rolled every 31st frame.
		if (counter > sec * 60)
		{
			dir = Random.Range (0, Mathf.PI * 2);
			counter = 0;
		}
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		if (col.gameObject.tag == "AbNormal") 
		{
			// An immune citizen ignores the touch and stays.
			if(isInvisible)
			{
				return;
			}

			Instantiate (abnormal, transform.position, Quaternion.identity);
			Destroy (this.gameObject);
		}
	}
}
