/*
 * Moves the object forward along its local Z at twenty units per second.
 */
using UnityEngine;

public class FXMove : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		transform.Translate(0,0, Time.deltaTime * 20);
	
	}
}
