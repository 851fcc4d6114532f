using UnityEngine;

/// <summary>
/// 필드 아이템 : 웨이브에 따라 해금
/// </summary>
public class FieldItemManager : SingletonMonoBehaviour<FieldItemManager>
{
    public void UnlockCheck()
    {
        // TODO: J40 field items
    }
}
