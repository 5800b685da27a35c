/*
 * Loads meshes and textures from Unity's Resources folder on demand, caches them by name, and
 * hands each result to the receivers that asked for it. A load request checks the cache first and
 * answers at once on a hit. Otherwise AddReceiver files the receiver under a deliverer keyed by
 * the full resource path, so several requests for one path share a single load. A single
 * persistent instance, created through InitialInstance, runs a coroutine that takes one pending
 * deliverer per frame, loads its resource, passes it to every waiting receiver with that
 * receiver's tag, and stores it in the cache. The Loading flag keeps only one such coroutine
 * running at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceCenter : MonoBehaviour
{
    /// <summary>
    /// Prefix that LoadFromWWW joins to each resource path to form its request URL.
    /// </summary>
    public static string ResourcesURL = "file:///D:\\TestURL\\";

    private const int LOADING_COUNT = 3;		/// 一次最多執行數量
	private const string MESH_PATH = "Mesh/";
	private const string GAMEOBJECT_PATH = "ObjectPrefab/";
    private const string TEXTURE_PATH = "Textures/";
	private const string MATERIAL_PATH = "Materials/";
	private const string EFFECT_PATH = "EffectPrefab/";
	private const string AUDIO_PATH ="Audio/";

    /// 共用
    private static ResourceCenter instance = null;

	/// s_meshBase的索引編號 　>　meshName(FBX中模型或動畫名稱)
    private static Dictionary<string, Mesh> meshBase = new Dictionary<string, Mesh>();		/// 已載入的模型或動畫

	/// s_resourceDelivers的索引編號 　>　resourcePath(含檔名的完整路徑)
	private static Dictionary<string, ResourceDeliver> resourceDelivers = new Dictionary<string, ResourceDeliver>();		/// 請求列表

	/// 資源貼圖
    private static Dictionary<string, Texture> resourceTexture = new Dictionary<string, Texture>();

    /// 是否正在載入中
    private bool Loading = false;

    /// 初始化
    public static void InitialInstance()
    {
        if (instance == null)
        {
            // The GameObject is named after the type; Awake on the added component registers it as
            // the instance.
            GameObject container = new GameObject((typeof(ResourceCenter)).ToString());
            container.AddComponent<ResourceCenter>();
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;  
            // Kept across scene loads, so a running load coroutine continues through scene
            // changes.
            DontDestroyOnLoad(this.gameObject);
            // Requests filed before the instance existed start loading now.
            StartLoadResources();
        }
        else
        {
            // An extra copy removes only this component, not its GameObject, and leaves the first
            // instance in charge.
            DestroyImmediate(this);
        }
    }

	/// <summary>
	/// A request for a path that is already pending joins the existing deliverer instead of
	/// starting another load. A new path gets a deliverer chosen by type: Component types use
	/// ComponentResourceDeliver, which pulls the component out of a loaded GameObject, while Mesh
	/// and Texture use ResourceDeliver&lt;T&gt;. The loader starts after that.
	/// </summary>
	private static void AddReceiver<ResourcesType>(IResourceReceiver receiver, int tag, string resourceName, 
	                                               string resourcePath, Dictionary<string, ResourcesType> resourceBase) where ResourcesType : class
	{
		/// 判斷是否有尚未處理的請求

		ResourceDeliver deliver = null;
		if (!resourceDelivers.TryGetValue(resourcePath, out deliver)) {
			/// 如果無法取得此資源 則增加一個資源遞送端

			if(typeof(ResourcesType).IsSubclassOf(typeof(Component)))
			{
				deliver = new ComponentResourceDeliver<ResourcesType>( resourceBase );
			}
			else
			{
				deliver = new ResourceDeliver<ResourcesType>( resourceBase );
			}

			deliver.ResourceName = resourceName;
			deliver.ResourcePath = resourcePath;
			// Pending requests are keyed by path while the cache is keyed by name; the deliverer
			// carries both so it can store its result under the name.
			resourceDelivers.Add(resourcePath, deliver);
			deliver.AddReceiver(receiver, tag);

			/// 開始載入資源
			StartLoadResources();
		} else {
			/// 加入此receiver至遞送端的列表
			deliver.AddReceiver(receiver, tag);
		}
	}

    /// <summary>
    /// 開始載入資源
    /// </summary>
    private static void StartLoadResources()
    {
        // Without an instance nothing starts. The request stays in resourceDelivers and is served
        // once InitialInstance creates the instance.
        if (instance == null)
        {
            return;
        }

        // While Loading is true no second loop is started. A running loop still picks up entries
        // added later, because it rechecks the count on every pass.
        if (!instance.Loading)
        {
            instance.StartCoroutine("LoadFromResources");
        }
    }

	/// <summary>
	/// 從Resources目錄取得資源
	/// </summary>
	private IEnumerator LoadFromResources()
	{
		// Set before the first yield, so a StartLoadResources call in the same frame sees it and
		// does not start a second loop.
		Loading = true;

		yield return new WaitForEndOfFrame();
		
		string resourcePath = string.Empty;
		while(resourceDelivers.Count != 0)
		{
			ResourceDeliver deliver = null;
						
			// Takes whichever entry the enumeration yields first; a Dictionary does not define an
			// order between pending paths.
			foreach( KeyValuePair<string, ResourceDeliver> pair in resourceDelivers) {
				deliver = pair.Value;
				resourcePath = pair.Key;
				break;
			}

			if( deliver != null )
			{
				// Loaded as the requested type, so a model's mesh is found rather than its root
				// object. Resources.Load returns null when nothing exists at the path, and the
				// deliverer then notifies nobody. The entry is removed either way.
				deliver.DeliverRecource( Resources.Load( deliver.ResourcePath, deliver.ResourceType ) );
				resourceDelivers.Remove(resourcePath);
			}
			// Loading one resource per frame spreads the cost over several frames.
			yield return new WaitForEndOfFrame();		
		}
		
		Loading = false;		
	}

    private IEnumerator LoadFromWWW()
    {
        Loading = true;

        yield return new WaitForEndOfFrame();

        string resourcePath = string.Empty;
        while (resourceDelivers.Count != 0)
        {
            ResourceDeliver deliver = null;

            foreach (KeyValuePair<string, ResourceDeliver> pair in resourceDelivers)
            {
                deliver = pair.Value;
                resourcePath = pair.Key;
                break;
            }

            if (deliver != null)
            {
                // The URL is ResourcesURL followed by the pending path; for example, a mesh
                // request fetches ResourcesURL + "Mesh/" + name.
                WWW www = new WWW(string.Format("{0}{1}", ResourcesURL, resourcePath));

                yield return www;

                // On an error, or when the download holds no asset bundle, the entry is left in
                // place, so the next pass tries the same path again.
                if (string.IsNullOrEmpty(www.error))
                {
                    if (www.assetBundle != null)
                    {
                        deliver.DeliverRecource(www.assetBundle.mainAsset);
                        resourceDelivers.Remove(resourcePath);
                    }
                    else
                    {
                        Debug.LogError("AssetBundle is null");
                    }
                }
                else
                {
                    Debug.LogError(www.error);
                }

            }
            yield return new WaitForEndOfFrame();
        }

        Loading = false;		
    }

    /// <summary>
    /// 關閉
    /// </summary>
    private void OnDestroy()
    {
        // Stops the loading coroutine; requests that are still queued stay in the static
        // dictionary.
        if (Loading)
        {
            StopAllCoroutines();
        }
    }

	/// 模型
	/// 清除版
	public static void LoadMesh(IResourceReceiver receiver, string meshName)
	{
		LoadMesh(receiver, 0, meshName);
	}
	
	/// 清除版
	public static void LoadMesh(IResourceReceiver receiver, int tag, string meshName)
	{
		Mesh meshItem = null;

		// A cached mesh is handed over synchronously, before LoadMesh returns.
		if (meshBase.TryGetValue(meshName, out meshItem))
		{
			/// 直接提供已經載入的物件
			if (!receiver.Equals(null))
			{
				// The check uses Equals(null) rather than ==, so a receiver that is a destroyed
				// UnityEngine.Object counts as null through that type's Equals override.
				receiver.ReceiverResource(meshName, tag, meshItem);
			}
		}
		else
		{
			/// 註冊請求事件 並啟動資源載入的流程
			string resourcePath = string.Concat(MESH_PATH, meshName);
			// The load path is "Mesh/" plus the name (for example "Mesh/Box"), while the cache key
			// stays "Box".
			AddReceiver<Mesh>(receiver, tag, meshName, resourcePath, meshBase);
		}
	}

    /// 取得貼圖
    public static void LoadTexture(IResourceReceiver receiver, int tag, string textureName)
    {
        // Uses the same cache-then-queue lookup as meshes, under the "Textures/" folder.
        LoadResource<Texture>(receiver, tag, resourceTexture, textureName, TEXTURE_PATH + textureName);
    }

    /// 載入資源
    /// 
    /// <typeparam name="T">資源種類</typeparam>
    /// <param name="resourceBase">資源貯藏庫</param>
    private static void LoadResource<T>(IResourceReceiver receiver, int tag, Dictionary<string, T> resourceBase, string resourceName, string resourcePath) where T : class
    {
        // A null name is dropped silently, and no receiver is notified.
        if (resourceName == null)
        {
            return;
        }

        T resourceObject = null;
        if (resourceBase.TryGetValue(resourceName, out resourceObject))
        {
            /// 直接提供已經載入的物件
            if (!receiver.Equals(null))
            {
                receiver.ReceiverResource(resourceName, tag, resourceObject);
            }
        }
        else
        {
            // 註冊請求事件 並啟動資源載入的流程
            AddReceiver<T>(receiver, tag, resourceName, resourcePath, resourceBase);
        }
    }
}

/// <summary>
/// 資源接收端與標記配對
/// </summary>
public struct ReceiverTagPair
{
    /// 接收端
    private IResourceReceiver _receiver;
    /// 標記
    private int _tag;

    /// <summary>
    /// 建構函式
    /// </summary>
    /// <param name="receiver">接收端</param>
    /// <param name="tag">標記</param>
    public ReceiverTagPair(IResourceReceiver receiver, int tag)
    {
        // The tag is passed back to the receiver unchanged, so one receiver can tell apart several
        // requests it made.
        _receiver = receiver;
        _tag = tag;
    }

    /// <summary>
    /// 傳回接收物件
    /// </summary>
    public IResourceReceiver Receiver
    {
        get { return _receiver; }
    }

    /// <summary>
    /// 傳回標記
    /// </summary>
    public int Tag
    {
        get { return _tag; }
    }
}

/// <summary>
/// 資源遞送端
/// </summary>
public class ResourceDeliver
{
    /// <summary>
    /// 物件名稱
    /// </summary>
    public string ResourceName;
    /// <summary>
    /// 物件路徑
    /// </summary>
	public string ResourcePath;
    /// <summary>
    /// The asset type the load asks for; Component deliverers load the GameObject.
    /// </summary>
    public System.Type ResourceType = typeof(Object);

    /// <summary>
    /// 接收端列表
    /// </summary>
    private List<ReceiverTagPair> receivers;

    /// <summary>
    /// 建構函式
    /// </summary>
    public ResourceDeliver()
    {
        
    }
    
    /// <summary>
    /// 資源交付
    /// </summary>
    public virtual void DeliverRecource(object Resource)
    {
        // A null resource notifies nobody, but the list is still cleared, so those receivers are
        // not called again for this load.
        if (Resource != null)
        {
            foreach (ReceiverTagPair receiver in receivers)
            {
                if (!receiver.Receiver.Equals(null))
                {
                    receiver.Receiver.ReceiverResource(ResourceName, receiver.Tag, Resource);
                }
            }
        }
        receivers.Clear();
    }

    /// <summary>
    /// 增加接收端
    /// </summary>
    public void AddReceiver(IResourceReceiver receiver, int tag)
    {
        // The list is created on the first receiver. ResourceCenter.AddReceiver adds a receiver to
        // every deliverer it creates before loading starts, so the list exists by delivery time.
        if (receivers == null)
        {
            receivers = new List<ReceiverTagPair>();
        }
        receivers.Add(new ReceiverTagPair(receiver, tag));
    }
}
    
/// <summary>
/// 帶有資源庫的資源遞送端
/// </summary>
public class ResourceDeliverWithBase : ResourceDeliver
{
    /// 資源庫
    private System.Collections.IDictionary ResourceBase;

    /// <summary>
    /// 建構函式
    /// </summary>
    /// <param name="resourceBase">資源庫</param>
    public ResourceDeliverWithBase(System.Collections.IDictionary resourceBase)
    {
        ResourceBase = resourceBase;
    }

    /// <summary>
    /// 資源交付
    /// </summary>
    public override void DeliverRecource(object Resource)
    {
        // Receivers are notified before the resource is stored in the cache.
        base.DeliverRecource(Resource);

        /// 將讀取的檔案存入資料庫
        if (ResourceBase != null && !ResourceBase.Contains(ResourceName))
        {
            try
            {
                // Add through IDictionary is guarded because a typed Dictionary seen this way
                // throws when the value's type doesn't match; the failure is logged and caching is
                // skipped.
                ResourceBase.Add(ResourceName, Resource);
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError(ex);
            }
        }
    }

}
    
/// <summary>
/// 帶有資源庫的資源遞送端
/// </summary>
public class ResourceDeliver<ResourcesType> : ResourceDeliver where ResourcesType : class
{
    /// 資源庫
    private Dictionary<string, ResourcesType> ResourceBase;

    /// <summary>
    /// 建構函式
    /// </summary>
    /// <param name="resourceBase">資源庫</param>
    public ResourceDeliver(Dictionary<string, ResourcesType> resourceBase)
    {
        ResourceBase = resourceBase;
        ResourceType = typeof(ResourcesType);
    }

    /// <summary>
    /// 資源交付
    /// </summary>
    public override void DeliverRecource(object Resource)
    {
        // Receivers get the raw object first. Caching happens only if the object casts to
        // ResourcesType, and an existing entry under the same name is kept.
        base.DeliverRecource(Resource);

        ResourcesType resource = Resource as ResourcesType;

        /// 將讀取的檔案存入資料庫
        if (ResourceBase != null && resource != null && !ResourceBase.ContainsKey(ResourceName))
        {
            ResourceBase.Add(ResourceName, resource);
        }
    }

}
    
/// <summary>
/// 帶有資源庫的資源遞送端
/// </summary>
public class ComponentResourceDeliver<ResourcesType> : ResourceDeliver where ResourcesType : class
{
    /// 資源庫
    private Dictionary<string, ResourcesType> ResourceBase;

    /// <summary>
    /// 建構函式
    /// </summary>
    /// <param name="resourceBase">資源庫</param>
    public ComponentResourceDeliver(Dictionary<string, ResourcesType> resourceBase)
    {
        ResourceBase = resourceBase;
    }

    /// <summary>
    /// 資源交付
    /// </summary>
    public override void DeliverRecource(object Resource)
    {
        // Unlike the other deliverers, this one caches first and then delivers the component
        // rather than the loaded GameObject. If the object is not a GameObject or lacks the
        // component, no receiver is notified and the receiver list is left as it is.
        if (ResourceBase != null)
        {
            GameObject gameObject = Resource as GameObject;
            if (gameObject != null)
            {
                ResourcesType resource = gameObject.GetComponent(typeof(ResourcesType)) as ResourcesType;
                if (resource != null)
                {
                    if (!ResourceBase.ContainsKey(ResourceName))
                    {
                        ResourceBase.Add(ResourceName, resource);
                    }
                    base.DeliverRecource(resource);
                }
            }
        }
    }

}
