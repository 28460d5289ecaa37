/*
 * Moves one strange wanderer toward the nearest object tagged "Normal", with a random heading roll
 * every 181 frames. After lifetime seconds' worth of frames (60 per second), it swaps itself for
 * the jizo prefab. Each Update reads GameManager's isGameOver flag and freezes the body when it is
 * set. Otherwise Update runs BeJizo before Move, then mirrors the sprite by the sign of the x
 * velocity.
 */
using UnityEngine;

public class AbNormalController : MonoBehaviour {
	public float speed;
	public float lifetime;

	private GameManager gm;

	private int jizoCounter = 0;
	public GameObject jizo;

	Rigidbody2D rb;
	private GameObject sprite;

	GameObject nearObj = null;

	private GameObject effect;

	void Start()
	{
		// Searching here gives Move a target before its first once-per-second search.
		nearObj = serchTag(this.gameObject, "Normal");
		// The Effect child stays hidden until the last 30% of the lifetime.
		effect = transform.FindChild("Effect").gameObject;
		effect.SetActive(false);
		rb = GetComponent<Rigidbody2D> ();
		sprite = transform.FindChild("AbNormalSprite").gameObject;
		gm = GameObject.Find("GameManager").GetComponent<GameManager>();
	}

	// Update is called once per frame
	void Update () {
		if(gm.isGameOver == true)
		{
			rb.velocity = new Vector2 (0, 0);
			return;
		}

		BeJizo ();
		Move ();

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
	/// 風化処理
	/// </summary>
	void BeJizo()
	{
		jizoCounter++;
		// Example with lifetime 10: the effect turns on at frame 421, and at frame 601 the jizo is
		// spawned and this object destroyed. Destroy takes effect at frame end, so Move still runs
		// that frame.
		if (jizoCounter > (lifetime * 60) * 0.7f)
		{
			if (jizoCounter < (lifetime * 60))
			{
				effect.SetActive(true);
			}
		}
		if (jizoCounter > lifetime * 60)
		{
			Instantiate(jizo, transform.position, Quaternion.identity);
			Destroy (this.gameObject);
		}
	}


	/// <summary>
	/// 異常人同士の回避
	/// </summary>
	void AvoidAbnormal()
	{
		GameObject[] nearabnormal = GameObject.FindGameObjectsWithTag ("AbNormal");
		foreach (GameObject obj in nearabnormal) 
		{
			float distance = Vector2.Distance (obj.transform.position, transform.position);
			if (distance < 0.5F)
			{
				angle = Mathf.Atan2(obj.transform.position.y - sprite.transform.position.y, obj.transform.position.x - sprite.transform.position.x);
				rb.velocity = new Vector2(speed * Mathf.Cos (angle), speed * Mathf.Sin (angle)); 
			}
		}
	}


	/// <summary>
	/// ランダム移動
	/// </summary>
	/// <param name="sec">sec x60</param>
	void RandomMove(float sec)
	{
		counter++;
		if (counter > sec * 60)
		{
			dir = Random.Range (0, Mathf.PI * 2);
		}
		else if(counter > 100)
		{
			counter = 0;
		}
	}

	private float searchTime = 0.0f;

	float dir;
	float angle;
	float counter;

	void Move()
	{
		searchTime += Time.deltaTime;
		counter++;
		if (searchTime >= 1)
		{
			nearObj = serchTag(this.gameObject, "Normal");
			searchTime = 0.0f;
		}

		// A target destroyed since the last search tests false here, so the current heading is
		// kept until the next search.
		if (nearObj)
		{
			dir = Mathf.Atan2(nearObj.transform.position.y - transform.position.y, nearObj.transform.position.x - transform.position.x);
		}
		// counter counts frames, so with no citizen left to chase a new heading comes every 181
		// frames; any nearObj overrides dir anyway.
		if(counter == 120)
		{
			dir = Random.Range (0, Mathf.PI * 2);
		}
		else if(counter > 180)
		{
			counter = 0;
		}
		rb.velocity = new Vector2 (speed * Mathf.Cos (dir), speed * Mathf.Sin (dir));
	}

	GameObject serchTag(GameObject nowObj, string tagName)
	{
		float tmpDis = 0.0f;
		float nearDis = 0.0f;
		GameObject targetObj = null;

		// Keeps the closest object carrying tagName and returns null when none exist.
		foreach (GameObject obj in GameObject.FindGameObjectsWithTag(tagName)) {
			tmpDis = Vector3.Distance(obj.transform.position, nowObj.transform.position);
			if (nearDis == 0 || nearDis > tmpDis)
			{
				nearDis = tmpDis;
				targetObj = obj;
			} 
		}
		return targetObj;
	}
}
