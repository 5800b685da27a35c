/*
 * Extends the spawn-and-pick viewer with three categories, each loaded from its own resources
 * folder into one array. A class drop-down sets PageIndex, and the effect drop-down, mouse wheel
 * or arrow keys set ChooseIndex; together they address AllParticle[PageIndex][ChooseIndex]. Clicks
 * on the object named Plane spawn that prefab in a way chosen by category, and copies from
 * category 1 are tracked in curFX and destroyed when the choice or category changes. Start must
 * run before any input or list callback, since it finds the UI objects and fills AllParticle.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestMain : MonoBehaviour
{
	public float OffsetY = 1;
	public GameObject[] BulletParticle;
	public GameObject[] ConservationParticle;
	public GameObject[] StandardParticle;
	/// <summary>
	/// Holds the category arrays in the order Start adds them: 0 bullet, 1 conservation, 2
	/// standard, matching pageName.
	/// </summary>
	public List<GameObject[]> AllParticle = new List<GameObject[]>();
	/// <summary>
	/// Labels for the class drop-down, indexed by PageIndex, so their order must match AllParticle.
	/// </summary>
	private string[] pageName = new string[] { "Bullet", "Conservation", "Standard" };

	private GameObject PopupList;
	private GameObject ClassList;
	private bool OnOpenList = false;
	private bool OnOpenClass = false;
	public int ChooseIndex = 0;
	public int PageIndex = 0;
	public GameObject Cam;
	float clickTime = 0;
	private bool StartTrail = false;
	/// <summary>
	/// Holds only copies spawned from category 1; they stay until CheckConservationeffect destroys
	/// them.
	/// </summary>
	private List<GameObject> curFX = new List<GameObject>();
	private UILabel curFxName;

	// Use this for initialization
	void Start()
	{
		PopupList = GameObject.Find("UI Root/PopupList");
		ClassList = GameObject.Find("UI Root/ClassList");
		curFxName = GameObject.Find("UI Root/name").GetComponent<UILabel>();
		
		// Init Bullet particles
		Object[] Bullets = Resources.LoadAll("ParticleResource/_bullet_effect");
		// Each cast requires the folder to hold only GameObjects.
		BulletParticle = new GameObject[Bullets.Length];
		for (int i = 0; i < Bullets.Length; i++)
			BulletParticle[i] = (GameObject)Bullets[i];

		Object[] Consers = Resources.LoadAll("ParticleResource/_conservation_effect");
		ConservationParticle = new GameObject[Consers.Length];
		for (int i = 0; i < Consers.Length; i++)
			ConservationParticle[i] = (GameObject)Consers[i];

		Object[] Standards = Resources.LoadAll("ParticleResource/_Standard_effect");
		StandardParticle = new GameObject[Standards.Length];
		for (int i = 0; i < Standards.Length; i++)
			StandardParticle[i] = (GameObject)Standards[i];
		
		AllParticle.Add(BulletParticle);
		AllParticle.Add(ConservationParticle);
		AllParticle.Add(StandardParticle);

		// Builds the effect list for the starting category, which also sets ChooseIndex to 0 and
		// writes the title.
		InitPopupListItem(AllParticle[PageIndex]);
		
		ClassList.transform.Find("Label").GetComponent<UILabel>().text = pageName[PageIndex];
	}

	// Update is called once per frame
	void Update()
	{
		// Spawn Fx at the clicked point
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform.name == "Plane")
				{
					// Category 0 copies get a random yaw, plus DestroySelf and FXMove when the
					// prefab lacks them, so they travel forward at 20 units per second.
					if (PageIndex == 0)
					{
						GameObject CurObj = Instantiate(AllParticle[PageIndex][ChooseIndex], hit.point, Quaternion.identity) as GameObject;
						CurObj.SetActive(true);
						CurObj.transform.Rotate(0, Random.Range(0, 360), 0);
						if (CurObj.GetComponent<DestroySelf>() == null)
							CurObj.AddComponent<DestroySelf>();
						if (CurObj.GetComponent<FXMove>() == null)
							CurObj.AddComponent<FXMove>();
					}
					else if (PageIndex == 1)
					{
						// Categories 1 and 2 keep the prefab's own rotation instead of a random
						// yaw.
						GameObject CurObj = Instantiate(AllParticle[PageIndex][ChooseIndex], hit.point, AllParticle[PageIndex][ChooseIndex].transform.rotation) as GameObject;
						CurObj.SetActive(true);
						// Tracked so the next step through the effects, a pick from the list or a
						// category switch removes it.
						curFX.Add(CurObj);
					}
					else if (PageIndex == 2)
					{
						// Category 2 copies get DestroySelf if missing but no FXMove, so they stay
						// where spawned.
						GameObject CurObj = Instantiate(AllParticle[PageIndex][ChooseIndex], hit.point, AllParticle[PageIndex][ChooseIndex].transform.rotation) as GameObject;
						CurObj.SetActive(true);
						if (CurObj.GetComponent<DestroySelf>() == null)
							CurObj.AddComponent<DestroySelf>();
					}
				}
			}
		}

		if (Input.GetMouseButton(1))
		{
			Cam.transform.Rotate(0, Input.GetAxis("Mouse X") * 2, 0);
		}
		if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetKeyDown("up"))
		{
			// Up stops at 0 and down stops at the current category's last index; with 4 entries,
			// down from 3 stays 3.
			ChooseIndex = ChooseIndex < 1 ? 0 : ChooseIndex - 1;
			PopupList.transform.Find("Label").GetComponent<UILabel>().text = AllParticle[PageIndex][ChooseIndex].name;
			CheckTitleName();
			// Each step clears the tracked category 1 copies, so only effects spawned after the
			// step remain.
			CheckConservationeffect();
		}
		else if (Input.GetAxis("Mouse ScrollWheel") < 0f || Input.GetKeyDown("down"))
		{
			ChooseIndex = ChooseIndex < AllParticle[PageIndex].Length - 1 ? ChooseIndex + 1 : AllParticle[PageIndex].Length - 1;
			PopupList.transform.Find("Label").GetComponent<UILabel>().text = AllParticle[PageIndex][ChooseIndex].name;
			CheckTitleName();
			CheckConservationeffect();
		}
	}

	private void CheckTitleName()
	{
		string curFX = AllParticle[PageIndex][ChooseIndex].name;
		// Cuts the name at its first '(', so 'Fire(big)' shows as '<< Fire >>'; with no '(' or one
		// at position 0 the whole name is shown.
		int Len = curFX.IndexOf("(");
		if (Len > 0)
			curFxName.text = "<< " + curFX.Substring(0, Len) + " >>";
		else
			curFxName.text = "<< " + curFX + " >>";
	}
	/// <summary>
	/// Destroys every tracked copy, then empties the list so destroyed objects are not kept.
	/// </summary>
	private void CheckConservationeffect()
	{
		for (int i = 0; i < curFX.Count; i++)
			Destroy(curFX[i]);
		curFX.Clear();
	}
	private void InitPopupListItem(GameObject[] FxContent)
	{
		// Removes category 1 copies before the list is rebuilt for a category.
		CheckConservationeffect();
		GameObject GridRoot = PopupList.transform.Find("Scroll View/Grid").gameObject;
		GameObject templateItem = GridRoot.transform.GetChild(0).gameObject;

		int nChildCount = GridRoot.transform.childCount;
		// Grows the grid by cloning its first child when needed, otherwise hides every item; the
		// loop below then enables and names exactly FxContent.Length items by index. The category
		// must be non-empty, since index 0 is read afterwards.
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
		PopupList.transform.Find("Scroll View/Grid").GetComponent<UIGrid>().Reposition();
		PopupList.transform.Find("Scroll View").GetComponent<UIScrollView>().ResetPosition();

		PopupList.transform.Find("Label").GetComponent<UILabel>().text = FxContent[0].name;
		// Each rebuild starts at the first effect, keeping ChooseIndex inside the new array before
		// the title reads it.
		ChooseIndex = 0;
		CheckTitleName();
	}
	public void PopupListClick()
	{
		if (OnOpenList)
			OnOpenList = false;
		else
			OnOpenList = true;

		PopupList.transform.Find("Scroll View").gameObject.SetActive(OnOpenList);
	}

	/// <summary>
	/// Closes the list through the toggle, then selects the item whose name holds its index.
	/// </summary>
	public void PopupListItemClick(GameObject bt)
	{
		PopupListClick();

		ChooseIndex = int.Parse(bt.name);
		PopupList.transform.Find("Label").GetComponent<UILabel>().text = AllParticle[PageIndex][ChooseIndex].name;
		CheckTitleName();
		CheckConservationeffect();
	}

	/// <summary>
	/// Flips the open state and shows or hides the category scroll view to match.
	/// </summary>
	public void ClassListClick()
	{
		if (OnOpenClass)
			OnOpenClass = false;
		else
			OnOpenClass = true;

		ClassList.transform.Find("Scroll View").gameObject.SetActive(OnOpenClass);
	}

	/// <summary>
	/// Category items must be named by their index into pageName and AllParticle; picking one
	/// closes the list, updates the label and rebuilds the effect list.
	/// </summary>
	public void ClassListItemClick(GameObject bt)
	{
		ClassListClick();

		PageIndex = int.Parse(bt.name);
		ClassList.transform.Find("Label").GetComponent<UILabel>().text = pageName[PageIndex];
		InitPopupListItem(AllParticle[PageIndex]);
	}
}
