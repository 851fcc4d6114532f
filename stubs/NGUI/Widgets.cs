// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UILabel, UIPanel):
// plain components that hold the values the game sets; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint { public int absolute; }

    public AnchorPoint topAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    // Anchors only move drawn rectangles; there is no drawing here.
    public void ResetAnchors() { }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;

    public override float alpha { get { return color.a; } set { color.a = value; } }

    public void SetDimensions(int w, int h) { width = w; height = h; }
    public void MarkAsChanged() { }
    public void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    public Flip flip;
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    Material _material;

    // The widget's own material (the game animates a shader value on it).
    public Material material
    {
        get { if (_material == null) _material = new Material(); return _material; }
        set { _material = value; }
    }
}

public class UILabel : UIWidget
{
    public string text = "";
    public Color effectColor = Color.black;
    public int fontSize = 16;
}

public class UIPanel : UIRect
{
    float _alpha = 1f;
    public int depth;
    public Vector4 baseClipRegion;                 // clip centre x y, size z w (no clipping while a size is 0)
    public Vector2 clipOffset;                     // moved by scrolling, against the content's move

    public override float alpha { get { return _alpha; } set { _alpha = System.Math.Clamp(value, 0f, 1f); } }

    public void Refresh() { }
}
