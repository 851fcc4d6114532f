using UnityEngine;

// The project's NGUI addition: a grey (locked) sprite and back.
public static class UISpriteExtention
{
    public static void GrayScale(this UISprite sprite, bool gray)
    {
        // Only RGB is halved; alpha is kept.
        float value = gray ? 0.5f : 1f;
        sprite.color = new Color(value, value, value, sprite.color.a);
    }
}
