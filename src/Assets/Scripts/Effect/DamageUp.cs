/*
 * Shows a floating damage number on the HUD and returns it to the DAMAGE pool once its animation
 * has played. Awake finds the child animation and its label and puts the object under the HUD
 * parent. DamageInit writes the number, styles it by damage kind and starts UpProc, which waits
 * for the animation to end before pooling.
 */
using System.Text;
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections;

public class DamageUp : CObject {

    private Animation _animation;
    private UILabel _label;
    /// <summary>
    /// Remembers the last kind shown, so that the label style is rewritten only when the kind
    /// changes.
    /// </summary>
    private DAMAGE_KIND _preKind;

    /// <summary>
    /// Outline colours: index 0 is dark grey for normal hits, index 1 is white for critical and
    /// full-charge hits.
    /// </summary>
    private static Color[] _effectColor = new Color[] { new Color(87 / 255f, 87 / 255f, 87 / 255f, 1), new Color(1, 1, 1, 1) };
    /// <summary>
    /// Text colours indexed by kind: 0 normal, 1 critical, 2 full charge.
    /// </summary>
    private static Color[] _fontColor = new Color[] { new Color(1, 1, 1, 1), new Color(1, 138 / 255f, 0, 1), new Color(216 / 255f, 0, 71 / 255f, 1) };

    private StringBuilder _sb = new StringBuilder();

    public DamageUp()
    {

    }

    public override void Awake()
    {
        base.Awake();

        _animation = _transform.FindChild(_sb.Append("Damage").ToString()).GetComponent<Animation>();
        // Clears the builder between the two lookups; otherwise the second name would be appended
        // to the first.
        _sb.Length = 0;
        _label = _animation.transform.FindChild(_sb.Append("Label").ToString()).GetComponent<UILabel>();
        _transform.parent = SingletonMonoBehaviour<IngameUIManager>.Instance._hudParent;
        _transform.localScale = Vector3.one;
    }

    public override void DamageInit(Vector3 position, float damage, DAMAGE_KIND kind , int depth)
    {
        // Reparenting can change the local scale, so the scale is reset to one after each attach.
        _transform.parent = SingletonMonoBehaviour<IngameUIManager>.Instance._hudParent;
        _transform.localScale = Vector3.one;
        _transform.position = position;
        _sb.Length = 0;
        // Adds thousands separators and rounds to a whole number: 12345.6 is shown as "12,346".
        _sb.AppendFormat("{0:#,##0}", damage);
        _label.text = _sb.ToString();

        switch (kind)
        {
            case DAMAGE_KIND.NORMAL:
                // A pooled label keeps its previous style, so when the kind repeats the colour and
                // size writes are skipped.
                if (_preKind != kind)
                {
                    _label.color = _fontColor[0];
                    _label.effectColor = _effectColor[0];
                    // Font sizes grow with the kind: 50 for normal, 60 for critical, 70 for full
                    // charge.
                    _label.fontSize = 50;
                }
                break;
            case DAMAGE_KIND.CRITICAL:
                if (_preKind != kind)
                {
                    _label.color = _fontColor[1];
                    _label.effectColor = _effectColor[1];
                    _label.fontSize = 60;
                }
                break;
            case DAMAGE_KIND.FULLCHARGE:
                if (_preKind != kind)
                {
                    _label.color = _fontColor[2];
                    _label.effectColor = _effectColor[1];
                    _label.fontSize = 70;
                }
                break;
        }
        _preKind = kind;

        ObjectOn();
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);

        StartCoroutine("UpProc");
    }

    IEnumerator UpProc()
    {
        _animation.Play();
        // Waits frame by frame until the animation finishes, then pools the label.
        while (_animation.isPlaying)
        {
            yield return null;
        }
        ObjectOff();
    }

    public override void ObjectOff()
    {

        SingletonMonoBehaviour<ObjectPool>.Instance.ReturnObject(POOL_NAME.DAMAGE, this);
    }
}
