/*
 * Pools particle effects: each ID gets a folder object under this manager, named "P" with the ID
 * zero-padded to four digits. Inactive children of that folder are reused. New copies are cloned
 * from a prefab loaded once from Resources under "MyParticles/" plus that folder name, then cached
 * by ID.
 */
using UnityEngine;
using System.Collections.Generic;



public class ParticleManager : MonoBehaviour 
{
	public static ParticleManager Inst;
    public Camera ParCam;
    
    private Dictionary<ushort, GameObject> pool = new Dictionary<ushort, GameObject>();
    private List<string> particleFolder = new List<string>();

    void Awake()
    {
        Inst = this;
        particleFolder.Clear();
    }

    public Transform LoadParticle(ushort parID)
    {
        if (parID == 0)
        {
            return null;
        }

        // For example, ID 12 maps to folder and prefab name "P0012".
        string id = "P" + parID.ToString("0000");
        Transform thefolder = GetParFolder(id);
        Transform unit = GetPar(thefolder, parID);
        if (unit)
        {
            unit.gameObject.SetActive(true);
            return unit;
        }
        else
        {
            print("找不到特效!! ID: " + parID);
            return null;
        }
       
    }


    /// <summary>
    /// Converts a position from the NGUI camera into ParCam world space, with z flattened to 0.
    /// </summary>
    public Transform LoadParticle(ushort parID, Vector3 UIPos)
    {
        if (parID == 0)
        {
            return null;
        }
        
        Transform result = LoadParticle(parID);
        if (result == null)
        {
            return null;
        }
        Vector3 pos = UICamera.currentCamera.WorldToScreenPoint(UIPos);
        pos = ParCam.ScreenToWorldPoint(pos);
        pos.z = 0;
        result.transform.position = pos;
        result.SetActive(true);
        return result;
        
    }

    /// <summary>
    /// Names already created are looked up by name under this object. Otherwise an empty folder is
    /// made at the local origin and recorded.
    /// </summary>
    public Transform GetParFolder(string parName)
    {
        if (particleFolder.Contains(parName))
        {
            return transform.Find(parName);
        }
        else
        {
            GameObject inst = new GameObject(parName);
            inst.transform.parent = transform;
            particleFolder.Add(parName);
            inst.transform.localPosition = Vector3.zero;
            return inst.transform;
        }
    }

    private Transform GetPar(Transform folder, ushort parID)
    {
       int cCount= folder.transform.childCount;
        for (int i = 0; i < cCount; i++)
        {  //找空的
            Transform result = folder.transform.GetChild(i);
            if (!result.gameObject.activeSelf)
            {
                return result;
            }
        }//挐Copy點
        GameObject cacheRe;
        // A non-empty folder means the prefab was loaded before, so it comes from the cache. An
        // empty folder triggers the Resources load.
        if (cCount>0)
        {

            pool.TryGetValue(parID, out cacheRe);
        }
        else
        {
            cacheRe =(GameObject) Resources.Load("MyParticles/" + folder.name);
            pool[parID] = cacheRe;
        }
        if (cacheRe != null)
        {
            var gUnit = Instantiate(cacheRe);
            gUnit.name = folder.name;
            gUnit.transform.parent = folder.transform;
            gUnit.transform.localPosition = Vector3.zero;
            return gUnit.transform;
        }

        return null;
    }

}
