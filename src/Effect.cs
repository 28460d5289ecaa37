using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attached to spawned effect objects; each removes itself two seconds after it starts.
/// </summary>
public class Effect : MonoBehaviour {

	// Use this for initialization
	void Start () {
		StartCoroutine (DestroyEffect ());
	}

	// Update is called once per frame
	void Update () {

	}

	IEnumerator DestroyEffect()
	{
		yield return new WaitForSeconds (2);
		Destroy (this.gameObject);
	}
}
