/*
 * Cycles a sprite through Sheets, one frame each time Timer passes 1, so Speed is roughly frames
 * per second; after the last name it wraps to the first.
 */
using UnityEngine;

public class SpriteAnimated : MonoBehaviour
{
    public UISprite Sprite;

    public string[] Sheets;

    private float Timer;

    private int CurIndex;

    private int MaxIndex;

    public float Speed = 1f;

    private void Awake()
    {
        // Sheets must hold at least one name, or this throws.
        MaxIndex = Sheets.Length;
        Sprite.spriteName = Sheets[CurIndex];
    }

    private void Update()
    {
        Timer += Time.deltaTime * Speed;
        if (Timer > 1f)
        {
            Timer = 0f;
            CurIndex = ((CurIndex < MaxIndex - 1) ? (++CurIndex) : 0);
            Sprite.spriteName = Sheets[CurIndex];
        }
    }
}
