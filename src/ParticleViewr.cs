/*
 * Loads every prefab from one resources folder, fills an NGUI drop-down with their names, and lets
 * the user pick one and spawn it on the ground. Awake loads the assets, builds the list items and
 * hooks the button click. Update turns the camera, spawns the chosen prefab when a click hits the
 * object named Plane, and steps the choice with the wheel or arrow keys. ChooseIndex is the shared
 * selection that the list, the drop-down label and the title all read, so every path that changes
 * it rewrites both labels.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ParticleViewr : MonoBehaviour {
	
	public string FoldersName = "Particles";
	public GameObject[] AllParticles;

	private GameObject PopupList;
	private bool OnOpenList = false;
	private int ChooseIndex = 0;
	private UILabel curFxName;
	public GameObject Cam;

	void Awake()
	{
		PopupList = GameObject.Find("UI Root/PopupList");
		curFxName = GameObject.Find("UI Root/name").GetComponent<UILabel>();
		
		// Every loaded asset is cast to GameObject, so the folder must hold only prefabs or the
		// cast throws.
		Object[] GoItems = Resources.LoadAll(FoldersName);
		AllParticles = new GameObject[GoItems.Length];
		for (int i = 0; i < GoItems.Length; i++)
			AllParticles[i] = (GameObject)GoItems[i];

		// The list is built before the title is set, and both read index 0, so the folder must not
		// be empty.
		InitPopupListItem(AllParticles);
		EventDelegate.Add(PopupList.GetComponent<UIButton>().onClick, PopupListClick);
		CheckTitleName();
	}

	void Update()
	{
		if (Input.GetMouseButton(1))
		{
			Cam.transform.Rotate(0, Input.GetAxis("Mouse X") * 2, 0);
		}
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform.name == "Plane")
				{
					GameObject curFx = Instantiate(AllParticles[ChooseIndex], hit.point, Quaternion.identity) as GameObject;
					// The second character of the prefab name decides movement: when it is '0' the
					// copy gets FXMove, and names need at least two characters for Substring to
					// succeed.
					string Index = AllParticles[ChooseIndex].name.Substring(1, 1);
					if (Index.Equals("0"))
					{
						if (curFx.GetComponent<FXMove>() == null)
							curFx.AddComponent<FXMove>();
					}
					curFx.SetActive(true);
					// A random whole-degree yaw from 0 to 359 varies each copy's facing.
					curFx.transform.Rotate(0,Random.Range(0,360),0);
					// DestroySelf is added with UseRelease and a timeout of 3 only when absent;
					// the assignment after this block also sets UseRelease on copies whose prefab
					// already carried the component.
					if (curFx.GetComponent<DestroySelf>() == null)
					{
						DestroySelf curDestroy = curFx.AddComponent<DestroySelf>();
						curDestroy.UseRelease = true;
						curDestroy.timeout = 3;
					}
					curFx.GetComponent<DestroySelf>().UseRelease = true;
				}
			}
		}
	
		if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetKeyDown("up"))
		{
			// Up clamps at 0: from 0 it stays 0, from 3 it becomes 2.
			ChooseIndex = ChooseIndex < 1 ? 0 : ChooseIndex - 1;
			PopupList.transform.Find("Label").GetComponent<UILabel>().text = AllParticles[ChooseIndex].name;
			CheckTitleName();
		}
		else if (Input.GetAxis("Mouse ScrollWheel") < 0f || Input.GetKeyDown("down"))
		{
			// Down clamps at the last index: with 5 prefabs, index 4 stays 4 and index 2 becomes
			// 3.
			ChooseIndex = ChooseIndex < AllParticles.Length - 1 ? ChooseIndex + 1 : AllParticles.Length - 1;
			PopupList.transform.Find("Label").GetComponent<UILabel>().text = AllParticles[ChooseIndex].name;
			CheckTitleName();
		}
	}

	private void CheckTitleName()
	{
		string curFX = AllParticles[ChooseIndex].name;
		curFxName.text = "<< " + curFX + " >>";
	}

	/// <summary>
	/// Flips the open state and shows or hides the scroll view to match; item clicks call it too,
	/// so picking an item closes the list.
	/// </summary>
	public void PopupListClick()
	{
		if (OnOpenList)
			OnOpenList = false;
		else
			OnOpenList = true;

		PopupList.transform.Find("Scroll View").gameObject.SetActive(OnOpenList);
	}
	/// <summary>
	/// Reuses the grid's children as list items, cloning the first child as a template, and names
	/// each used item by its index so a click can be mapped back with int.Parse.
	/// </summary>
	private void InitPopupListItem(GameObject[] FxContent)
	{
		GameObject GridRoot = PopupList.transform.Find("Scroll View/Grid").gameObject;
		GameObject templateItem = GridRoot.transform.GetChild(0).gameObject;

		int nChildCount = GridRoot.transform.childCount;
		// With more prefabs than items, clones are added, e.g. 3 items and 5 prefabs adds 2;
		// otherwise all items are hidden so the loop below re-enables only the needed ones.
		if (FxContent.Length > nChildCount)
		{
			for (int i = 0; i < FxContent.Length - nChildCount; i++)
				NGUITools.AddChild(GridRoot, templateItem);
		}
		else
			for (int i = 0; i < nChildCount; i++)
			{
				Transform tChild = GridRoot.transform.GetChild(i);
				tChild.gameObject.SetActive(false);
			}

		for (int i = 0; i < FxContent.Length; i++)
		{
			GridRoot.transform.GetChild(i).gameObject.SetActive(true);
			GridRoot.transform.GetChild(i).name = i.ToString();
			GridRoot.transform.GetChild(i).Find("Label").GetComponent<UILabel>().text = FxContent[i].name;
		}
		// Reposition lays out the changed children and ResetPosition returns the scroll view to
		// its start.
		PopupList.transform.Find("Scroll View/Grid").GetComponent<UIGrid>().Reposition();
		PopupList.transform.Find("Scroll View").GetComponent<UIScrollView>().ResetPosition();

		PopupList.transform.Find("Label").GetComponent<UILabel>().text = FxContent[0].name;
	}
	public void PopupListItemClick(GameObject bt)
	{
		PopupListClick();

		// InitPopupListItem named each item after its index, so parsing the name yields the
		// AllParticles slot.
		ChooseIndex = int.Parse(bt.name);
		PopupList.transform.Find("Label").GetComponent<UILabel>().text = AllParticles[ChooseIndex].name;
		CheckTitleName();
	}
}
