using UnityEngine;

/// <summary>
/// 덱 리스트의 유닛 한 칸 (캐릭터/무기/집/병사) : 구매, 업그레이드, 장착
/// </summary>
public class UnitItem : MonoBehaviour
{
    private Unit_Info _info;
    private bool _isCharacter;

    public void Init(Unit_Info info, bool isCharacter)
    {
        _info = info;
        _isCharacter = isCharacter;
        // TODO: J18 deck rows (fill the row from Unit_Info)
    }

    //튜토리얼 5 업그레이드 클릭
    public void TutorialUpgradeClick()
    {
        // TODO: J19 / J51 upgrade click
    }
}
