/*
 * One cell of the deck list shows a character, weapon, house or soldier and acts on it. Init
 * stores the unit's info and fills every label, then shows the equip row for owned units and at
 * most one of the price, upgrade, lock or level-max panels, picked by _btnType. The private click
 * methods take one string, the argument UIButtonClick sends. Purchase and upgrade spend through
 * GameManager and FireBaseDatabaseManager, then save, refresh the lobby top info and re-initialise
 * UIDeck. Init must run before any click, since every click reads _info.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// 덱 리스트의 유닛 한 칸 (캐릭터/무기/집/병사) : 구매, 업그레이드, 장착
/// </summary>
public class UnitItem : MonoBehaviour
{
    #region Variables
    public UISprite _photo;
    public UILabel _nameLb;
    public UILabel _levelLb;
    public UILabel _attackLb;
    public UILabel _hpLb;

    public GameObject _equip;
    public UIButtonClick _equipBtn;
    public UILabel _equipLb;
    public GameObject _price;
    public UISprite _priceIcon;
    public UILabel _priceLb;
    public GameObject _upgrade;
    public UILabel _upgradeLb;
    public GameObject _lock;
    public UILabel _lockLb;
    public GameObject _levelMax;
    public UILabel _levelMaxLb;

    /// <summary>
    /// Index 1 is used only for meat prices; any other price type gets index 0.
    /// </summary>
    private static string[] _priceIconName = new string[] { "coin1_img", "beaf" };

    private Unit_Info _info;
    private bool _isCharacter;
    /// <summary>
    /// One builder is shared by every formatted text here, so each use first sets Length to 0,
    /// including SetStat, which runs between other uses.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();
    #endregion

    #region Init
    /// <summary>
    /// isCharacter makes SetStat show stats as signed percentages.
    /// </summary>
    public void Init(Unit_Info info, bool isCharacter)
    {
        _info = info;
        _isCharacter = isCharacter;

        _photo.spriteName = info._spritename;
        _nameLb.text = GetName();
        _sb.Length = 0;
        // For example, level 3 gives "LV.3".
        _levelLb.text = _sb.AppendFormat("LV.{0}", info._level).ToString();
        SetStat(_attackLb, info._atk, info._upgradeAtk);
        SetStat(_hpLb, info._hp, info._upgradeHp);

        // 구매 리스트에는 장착 버튼 없음
        bool isOwned = info._btnType == DECK_BUTTON.UPGRADE || info._btnType == DECK_BUTTON.LEVELMAX;
        // Not-yet-bought and locked units get no equip row.
        _equip.SetActive(isOwned);
        // The unit already selected keeps its equip button, but with its collider off, and shows
        // message 23 instead of 22.
        _equipBtn.SetActive(!info._isCurrentSelectItem);
        _equipLb.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(info._isCurrentSelectItem ? 23 : 22);

        _price.SetActive(info._btnType == DECK_BUTTON.PRICE);
        _priceIcon.spriteName = _priceIconName[info._priceType == PRICE_TYPE.MEAT ? 1 : 0];
        _sb.Length = 0;
        // The format gives thousands groups and no decimals, so 12500.4 shows as 12,500 where the
        // culture groups with commas.
        _priceLb.text = _sb.AppendFormat("{0:#,##0}", info._price).ToString();

        _upgrade.SetActive(info._btnType == DECK_BUTTON.UPGRADE);
        _sb.Length = 0;
        _upgradeLb.text = _sb.AppendFormat("{0} {1:#,##0}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(33), info._upgradePrice).ToString();

        _lock.SetActive(info._btnType == DECK_BUTTON.LOCK);
        _sb.Length = 0;
        // Message 36 is the format string here; its {0} takes the unlock wave.
        _lockLb.text = _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(36), info._unlockWave).ToString();

        _levelMax.SetActive(info._btnType == DECK_BUTTON.LEVELMAX);
        _levelMaxLb.text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(34);
    }

    // 능력치 (캐릭터는 %), 업그레이드 가능하면 다음 레벨 값도
    private void SetStat(UILabel label, float value, float upgradeValue)
    {
        // A negative value hides the stat label, though its text is still set.
        label.gameObject.SetActive(value >= 0f);
        _sb.Length = 0;
        // A character at 12.5 shows "+12.5%" and a non-character at 1234 shows "1,234". With an
        // upgrade to 15 or 1500, these become "+12.5% > +15.0%" or "1,234 > 1,500".
        _sb.AppendFormat(_isCharacter ? "+{0:0.0}%" : "{0:#,##0}", value);
        if (_info._btnType == DECK_BUTTON.UPGRADE)
            _sb.AppendFormat(_isCharacter ? " > +{0:0.0}%" : " > {0:#,##0}", upgradeValue);
        label.text = _sb.ToString();
    }

    /// <summary>
    /// Languages without a case here give null, as does any localised name that is null. Both fall
    /// back to the English name.
    /// </summary>
    private string GetName()
    {
        string name = null;
        switch (SingletonMonoBehaviour<MessageManager>.Instance._language)
        {
            case LANGUAGE.KOR: name = _info._name; break;
            case LANGUAGE.ESP: name = _info._name_esp; break;
            case LANGUAGE.FRE: name = _info._name_fre; break;
            case LANGUAGE.DEA: name = _info._name_dea; break;
            case LANGUAGE.POR: name = _info._name_por; break;
            case LANGUAGE.RUS: name = _info._name_rus; break;
            case LANGUAGE.JAP: name = _info._name_jap; break;
            case LANGUAGE.CHN: name = _info._name_chn; break;
            case LANGUAGE.THA: name = _info._name_tha; break;
            case LANGUAGE.IDS: name = _info._name_ids; break;
            case LANGUAGE.VIT: name = _info._name_vit; break;
            case LANGUAGE.ITA: name = _info._name_ita; break;
        }
        // 무기 외에는 한/영 이름만 있음
        return name ?? _info._name_eng;
    }
    #endregion

    #region Click
    // 구매 (코인 또는 고기)
    private void ClickPurchase(string param)
    {
        bool isMeat = _info._priceType == PRICE_TYPE.MEAT;
        // The price is truncated to an int before the check and the spend.
        int price = (int)_info._price;
        int result = isMeat ? SingletonMonoBehaviour<GameManager>.Instance.CalcPriceMeat(price) : SingletonMonoBehaviour<GameManager>.Instance.CalcPriceCoin(price);
        // A negative result means too little currency. NotEnough shows its size, so -300 shows
        // 300.
        if (result < 0)
        {
            NotEnough(isMeat, result);
            return;
        }

        SingletonMonoBehaviour<GameManager>.Instance.SetCanClick(false);
        if (isMeat)
            SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetMeat(-price);
        else
            SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(-price);

        _sb.Length = 0;
        switch (_info._unitType)
        {
            case CURRENT_SELECT.CHARACTER:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetPurchaseCharacter(_info._id);
                // The analytics event name is built from the type and id: character 3 gives
                // "PIG3_BUY", and weapon 2 gives "WAEPON1_BUY".
                _sb.AppendFormat("PIG{0}_BUY", _info._id);
                break;
            case CURRENT_SELECT.WEAPON:
                // 1번 무기는 기본 무기 : 유료 무기 2~11 -> WAEPON1~10
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetPurchaseWeapon(_info._id);
                _sb.AppendFormat("WAEPON{0}_BUY", _info._id - 1);
                break;
            case CURRENT_SELECT.HOUSE:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetPurchaseHouse(_info._id);
                _sb.AppendFormat("HOUSE{0}_BUY", _info._id);
                break;
            // Any unit type other than the three above is handled as a soldier.
            default:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetPurchaseSoldier(_info._id);
                _sb.AppendFormat("SOLDIER{0}_BUY", _info._id);
                break;
        }
        // Every buyable id needs a matching ADJUST_EVENT member. Enum.Parse throws on an unknown
        // name, and the save and refresh below would then not run.
        SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent((ADJUST_EVENT)Enum.Parse(typeof(ADJUST_EVENT), _sb.ToString()));
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();

        // 산 유닛은 소유 리스트에서 장착
        SingletonMonoBehaviour<UIDeck>.Instance.PurchaseEffect(GetName());
        SingletonMonoBehaviour<UIDeck>.Instance.SetSearchKind(SEARCH_KIND.OWNED);
        // The list is rebuilt showing owned units, so the bought unit now appears with an equip
        // row.
        SingletonMonoBehaviour<UIDeck>.Instance.Init(FOCUS_KIND.EQUIPED);
    }

    // 업그레이드 (코인)
    private void ClickUpgrade(string param)
    {
        // Upgrades are paid only in coins.
        int result = SingletonMonoBehaviour<GameManager>.Instance.CalcPriceCoin(_info._upgradePrice);
        if (result < 0)
        {
            NotEnough(false, result);
            return;
        }

        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(-_info._upgradePrice);
        TOP_INFO_REFRESH_KIND refreshKind = TOP_INFO_REFRESH_KIND.CURRENT;
        // The upgrade effect panel defaults to the unit type's numeric value.
        int panelIndex = (int)_info._unitType;
        switch (_info._unitType)
        {
            case CURRENT_SELECT.CHARACTER:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCharacterUpgrade(_info._id);
                refreshKind = TOP_INFO_REFRESH_KIND.ALL;    // 캐릭터 보너스가 모든 패널에 붙음
                break;
            case CURRENT_SELECT.WEAPON:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetWeaponUpgrade(_info._id);
                break;
            case CURRENT_SELECT.HOUSE:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHouseUpgrade(_info._id);
                break;
            default:
                // Soldiers are upgraded by id and also by their _index.
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetSoldierUpgrade(_info._id, _info._index);
                refreshKind = TOP_INFO_REFRESH_KIND.SOLDIER_ALL;
                if (_info._equipIndex > 0)
                    panelIndex = _info._equipIndex + 2;     // 다른 슬롯에 장착된 병사
                break;
        }
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();

        // The deck is rebuilt with focus on this cell's list position.
        SingletonMonoBehaviour<UIDeck>.Instance.Init(FOCUS_KIND.SELECTED, _info._listIndex, refreshKind, false);
        // A negative equip index plays no upgrade effect.
        if (_info._equipIndex >= 0)
            SingletonMonoBehaviour<UIDeck>.Instance.UpgradeEffect(panelIndex);
    }

    // 장착 (병사는 현재 슬롯에, 다른 슬롯에 있던 병사면 서로 바꿈)
    private void ClickEquip(string param)
    {
        TOP_INFO_REFRESH_KIND refreshKind = TOP_INFO_REFRESH_KIND.CURRENT;
        switch (_info._unitType)
        {
            case CURRENT_SELECT.CHARACTER:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCharacterId(_info._id);
                refreshKind = TOP_INFO_REFRESH_KIND.ALL;
                break;
            case CURRENT_SELECT.WEAPON:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetWeaponId(_info._id);
                break;
            case CURRENT_SELECT.HOUSE:
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetHouseId(_info._id);
                break;
            default:
                // For example, SOLDIER1 gives slot 0 and the next soldier type gives slot 1.
                int slot = (int)_info._unitType - (int)CURRENT_SELECT.SOLDIER1;
                if (_info._equipIndex > 0)
                    SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetSoldierIds(SingletonMonoBehaviour<GameManager>.Instance._playData._soldierIds[slot], _info._equipIndex - 1);
                _sb.Length = 0;
                // The slot stores "id,index", so id 4 with index 2 gives "4,2".
                SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetSoldierIds(_sb.AppendFormat("{0},{1}", _info._id, _info._index).ToString(), slot);
                refreshKind = TOP_INFO_REFRESH_KIND.SOLDIER_ALL;
                break;
        }
        // Equipping spends nothing, so the lobby top info is not refreshed.
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();

        SingletonMonoBehaviour<UIDeck>.Instance.Init(FOCUS_KIND.SELECTED, _info._listIndex, refreshKind, false);
    }

    // 코인/고기 부족 : 상점으로
    private void NotEnough(bool isMeat, int result)
    {
        _sb.Length = 0;
        // The coin text is message 1 and the meat text is message 16. Each formats the shortfall,
        // so a result of -250 shows 250.
        _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(isMeat ? 16 : 1), -result);
        if (isMeat)
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.ToString(), BUTTON_KIND.OK_CANCEL, SingletonMonoBehaviour<LobbyManager>.Instance.ClickAddMeatNotEnough);
        else
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.ToString(), BUTTON_KIND.OK_CANCEL, SingletonMonoBehaviour<LobbyManager>.Instance.ClickAddCoinNotEnough);
    }

    //튜토리얼 5 업그레이드 클릭
    public void TutorialUpgradeClick()
    {
        // This runs the same checks, spend and refresh as a player's upgrade click.
        ClickUpgrade(null);
    }
    #endregion
}
