/*
 * Shows one notice line: Init sets its text and activates it, UnUse is a flag set from outside,
 * and CheckVerticleRange tells whether the object's world y lies within 1 unit of a given y.
 */
using UnityEngine;

public class PostItems : MonoBehaviour
{
    public UILabel _Content;

    public bool UnUse;

    public void Init(string text)
    {
        _Content.text = text;
        SetActive(true);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SetUnuse(bool value)
    {
        UnUse = value;
    }

    public bool CheckVerticleRange(float y)
    {
        return Mathf.Abs(transform.position.y - y) < 1;
    }
}
