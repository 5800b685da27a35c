/*
 * Exposes the x position and active state of a referenced Transform, and passes activation changes
 * on to TransformUtil.
 */
using UnityEngine;

public class CacheScenes : MonoBehaviour 
{
    public bool IsEnable;
    public Transform trans;

    public float x { get { return trans.position.x; } }
    public bool IsActive { get { return trans.gameObject.activeSelf; } }

    public void SetActive(bool value)
    {
        TransformUtil.SetActive(trans, value);
    }
}
