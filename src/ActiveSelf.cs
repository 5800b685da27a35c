/*
 * Caches its transform hierarchy once, then switches every cached object back on whenever enabled.
 */
using UnityEngine;

public class ActiveSelf : MonoBehaviour {


	private Transform[] childs;

	void Awake ()
	{
		childs = GetComponentsInChildren<Transform>();
	}
	void OnEnable ()
	{
		for (int i = 0; i < childs.Length; i++)
		{
			childs[i].gameObject.SetActive(true);
		}
	
		print(childs.Length + "@@@@@@@");
	}
}
