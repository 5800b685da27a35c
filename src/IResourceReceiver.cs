/// <summary>
/// 實現這個介面，則可以掛上圖片載入事件接收Texture的CallBack
///
/// 註1: 呼叫ManagerBase.LoadSpriteTexture()會觸發這個CallBack function
/// </summary>
public interface IResourceReceiver {
    /// <summary>
    /// 接收圖片來源
    /// </summary>
    /// <param name="resourceName"></param>
    /// <param name="tag">其他客製化參數</param>
    /// <param name="resource"></param>
    void ReceiverResource(string resourceName, int tag, object resource);
}
