/*
 * Loads the instant-item table when the object wakes, draws up to three items by weighted random
 * choice in Init, and shows each in one UI slot with a gold, cash or ad button. Gold slots are
 * toggled through ClickCoin and ClickSelected, which keep a running total of committed gold in
 * _tempPrice. Ad slots are picked in ClickAds once the ad callback reports success.
 * GetSelectedInstantItem returns the chosen rows and only then deducts the committed gold. Awake
 * must run before Init, because Init draws from the id and weight lists that Awake builds and
 * removes entries from them as it draws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class InstantItem : MonoBehaviour
{
    /// <summary>
    /// Shared builder for the query text, column keys and label strings; every use first resets it
    /// by setting Length to 0.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();
    /// <summary>
    /// Raw rows from the query; each Hashtable maps a column name to its value.
    /// </summary>
    private List<Hashtable> _data;
    /// <summary>
    /// Every loaded item keyed by id; the id lists below look their data up here.
    /// </summary>
    private Dictionary<int, InstantItemData> _itemList = new Dictionary<int, InstantItemData>();
    /// <summary>
    /// Ids the player has picked, in pick order, which is also the order GetSelectedInstantItem
    /// returns them in.
    /// </summary>
    private List<int> _selectedList = new List<int>();
    /// <summary>
    /// Ids drawn by Init; an id's position in this list is its UI slot index, and that index is the
    /// string parameter the click handlers receive.
    /// </summary>
    private List<int> _appearItemList = new List<int>();
    /// <summary>
    /// _idList and _percentList are parallel: entry j of each belongs to the same item, so every
    /// removal must hit both lists at the same index.
    /// </summary>
    private List<int> _idList = new List<int>();
    private List<int> _percentList = new List<int>();
    /// <summary>
    /// Sum of the weights still in _percentList, used as the exclusive upper bound of the random
    /// draw.
    /// </summary>
    private int _wholePercent;
    /// <summary>
    /// Gold committed by the gold slots currently selected; nothing is charged until
    /// GetSelectedInstantItem.
    /// </summary>
    private int _tempPrice;

    [SerializeField] public UISprite[] _itemSpr;
    [SerializeField] public UILabel[] _itemname;
    [SerializeField] public UILabel[] _itemEffect;
    [SerializeField] public GameObject[] _coinBtnObj;
    [SerializeField] public GameObject[] _okBtnObj;
    [SerializeField] public GameObject[] _adsBtnObj;
    [SerializeField] public UILabel[] _coinLabel;
    [SerializeField] public UISprite[] _selectedBack;
    [SerializeField] public UISprite[] _selectedSpr;
    [SerializeField] public UIButtonClick[] _coinBtn;
    [SerializeField] public UIButtonClick[] _selectedBtn;
    [SerializeField] public UIButtonClick[] _adsBtn;

    private void Awake()
    {
        _sb.Length = 0;
        _data = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from instant").ToString());

        // With no rows it returns before the clears below, so every collection stays as it was.
        if (_data.Count <= 0)
            return;

        _itemList.Clear();

        _idList.Clear();
        _percentList.Clear();
        _selectedList.Clear();
        _appearItemList.Clear();

        _wholePercent = 0;

        // Ad readiness is checked only once here; when no ad is ready, ad-priced rows are left out
        // of every list, so Init can never draw them.
        bool isAdsReady = SingletonMonoBehaviour<AdsManager>.Instance.GetAdReady();

        for (int i = 0; i < _data.Count; ++i)
        {
            InstantItemData temp = new InstantItemData();

            _sb.Length = 0;
            temp._id = Convert.ToInt32(_data[i][_sb.Append("id").ToString()].ToString());

            _sb.Length = 0;
            temp._name = _data[i][_sb.Append("name").ToString()].ToString();
            _sb.Length = 0;
            temp._baseCoin = Convert.ToInt32(_data[i][_sb.Append("base").ToString()].ToString());

            _sb.Length = 0;
            temp._addCoin = Convert.ToInt32(_data[i][_sb.Append("add").ToString()].ToString());

            // Price grows with the player's tier: base 100, add 50 at tier 3 gives 100 + 50 * 2 =
            // 200, and at tier 1 the price is just the base.
            temp._price = temp._baseCoin + temp._addCoin * (SingletonMonoBehaviour<GameManager>.Instance._playData._tier - 1);

            _sb.Length = 0;
            temp._type = (PRICE_TYPE)Convert.ToInt32(_data[i][_sb.Append("kind").ToString()].ToString());

            _sb.Length = 0;
            temp._percent = Convert.ToInt32(_data[i][_sb.Append("percent").ToString()].ToString());

            _sb.Length = 0;
            temp._effect =
                GameManager.CultureNumeric(_data[i][_sb.Append("effect").ToString()].ToString());

            _sb.Length = 0;
            temp._itemKind = (INSTANT_ITEM_KIND)Convert.ToInt32(_data[i][_sb.Append("effect_kind").ToString()].ToString());

            _sb.Length = 0;
            temp._spriteName = _data[i][_sb.Append("photo").ToString()].ToString();

            // Inside the for loop, continue skips the rest of this row, so a skipped ad item gets
            // no id, no weight and no dictionary entry.
            switch (temp._type)
            {
                case PRICE_TYPE.ADS:
                    if (!isAdsReady)
                        continue;
                    break;
            }

            // Dictionary.Add throws if two rows share an id.
            _itemList.Add(temp._id, temp);
            _idList.Add(temp._id);
            _percentList.Add(temp._percent);

            _wholePercent += temp._percent;
        }
    }

    /// <summary>
    /// Each pass picks a point in [0, _wholePercent) and walks the cumulative weights. Example:
    /// weights 10, 30, 60 and a roll of 35 give running totals 10 and then 40, so the second item
    /// is chosen.
    /// </summary>
    public void Init()
    {
        int randomValue = 0;
        int current = 0;
        int index = 0;
        for (int i = 0; i < 3; ++i)
        {
            randomValue = UnityEngine.Random.Range(0, _wholePercent);
            current = 0;
            for (int j = 0; j < _percentList.Count; j++)
            {
                current += _percentList[j];
                if (randomValue < current)
                {
                    index = _idList[j];
                    _appearItemList.Add(index);
                    // 중복 방지
                    _idList.RemoveAt(j);
                    // Removing at the same index in both lists keeps them aligned for the next
                    // pass.
                    _percentList.RemoveAt(j);
                    break;
                }
            }
            // Lowers the total by the drawn item's weight so the next roll only spans the items
            // that are left.
            _wholePercent -= _itemList[index]._percent;
            // After the third item the loop exits before the COIN_UP pruning, which is no longer
            // needed.
            if (_appearItemList.Count >= 3)
                break;
            // After a COIN_UP item is drawn, every other COIN_UP item leaves the pool along with
            // its weight, so at most one appears. The walk runs backwards so that RemoveAt does
            // not shift entries that are still unchecked.
            if (_itemList[index]._itemKind == INSTANT_ITEM_KIND.COIN_UP)
            {
                for (int j = _idList.Count - 1; j >= 0; j--)
                {
                    if (_itemList[_idList[j]]._itemKind == INSTANT_ITEM_KIND.COIN_UP)
                    {
                        _wholePercent -= _itemList[_idList[j]]._percent;
                        _idList.RemoveAt(j);
                        _percentList.RemoveAt(j);
                    }
                }
            }
        }

        // Slot i shows drawn item i; if fewer than three are drawn, the later slots are not
        // touched.
        for (int i = 0; i < _appearItemList.Count; ++i)
        {
            InstantItemData temp = _itemList[_appearItemList[i]];
            _itemSpr[i].spriteName = temp._spriteName;
            _itemname[i].text = temp._name;
            _sb.Length = 0;
            // The effect fraction is shown as a whole percent, e.g. 0.15 becomes "+15%"; the int
            // cast truncates any remainder.
            _itemEffect[i].text = _sb.AppendFormat("+{0}%", (int)(temp._effect * 100)).ToString();

            switch (temp._type)
            {
                case PRICE_TYPE.GOLD:
                    _coinBtnObj[i].SetActive(true);
                    _okBtnObj[i].SetActive(false);
                    _adsBtnObj[i].SetActive(false);

                    _sb.Length = 0;
                    // Recomputes the same tier-scaled formula used for _price in Awake, formatted
                    // with thousands separators.
                    _coinLabel[i].text =
                        _sb.AppendFormat("{0:#,##0}", (temp._baseCoin + temp._addCoin * (SingletonMonoBehaviour<GameManager>.Instance._playData._tier - 1)))
                            .ToString();
                    break;
                case PRICE_TYPE.CASH:
                    _coinBtnObj[i].SetActive(false);
                    _okBtnObj[i].SetActive(true);
                    _adsBtnObj[i].SetActive(false);

                    break;
                case PRICE_TYPE.ADS:
                    _coinBtnObj[i].SetActive(false);
                    _okBtnObj[i].SetActive(false);
                    _adsBtnObj[i].SetActive(true);

                    break;
            }

            // Every drawn slot starts unselected.
            _selectedBack[i].enabled = false;
            _selectedSpr[i].enabled = false;
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShotDefaultSource(AUDIOMIXERGROUP.EFFECT_MASTER, AUDIOCLIP.INSTANT_POPUP);
    }

    private void ClickCoin(string param)
    {
        // The parameter is the slot index as text, matching a position in _appearItemList.
        int index = Convert.ToInt32(param);
        InstantItemData temp = _itemList[_appearItemList[index]];
        // The check covers this item's price plus gold already committed; a negative result blocks
        // the pick, and its absolute value is formatted into message 1.
        int result = SingletonMonoBehaviour<GameManager>.Instance.CalcPriceCoin(temp._price + _tempPrice);
        if (result < 0)
        {
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(
                string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(1), -result), BUTTON_KIND.OK);
            return;
        }

        // The gold is only added to the pending total here; it is deducted later.
        _tempPrice += temp._price;

        _selectedList.Add(temp._id);
        _coinBtnObj[index].SetActive(false);
        _okBtnObj[index].SetActive(true);
        _selectedBack[index].enabled = true;
        _selectedSpr[index].enabled = true;
    }

    /// <summary>
    /// Deselects a slot. For a gold item it gives back the committed price. An ad slot cannot be
    /// deselected after its ad was watched, so it returns early.
    /// </summary>
    private void ClickSelected(string param)
    {
        int index = Convert.ToInt32(param);

        InstantItemData temp = _itemList[_appearItemList[index]];
        switch (temp._type)
        {
            case PRICE_TYPE.GOLD:
                _tempPrice -= temp._price;
                break;
            case PRICE_TYPE.ADS:
                return;
        }

        // Only the first matching id is removed, and the loop stops there.
        for (int i = 0; i < _selectedList.Count; i++)
        {
            if (temp._id.Equals(_selectedList[i]))
            {
                _selectedList.RemoveAt(i);
                break;
            }
        }

        _coinBtnObj[index].SetActive(true);
        _okBtnObj[index].SetActive(false);
        _selectedBack[index].enabled = false;
        _selectedSpr[index].enabled = false;
    }

    private void ClickAds(string param)
    {
        int index = Convert.ToInt32(param);
        InstantItemData data = _itemList[_appearItemList[index]];

        // index and data are captured by the callback; the slot is marked selected only if the ad
        // reports success, and a failed or skipped ad changes nothing.
        SingletonMonoBehaviour<AdsManager>.Instance.ShowAds(value =>
        {
            if (value)
            {
                _selectedList.Add(data._id);
                _adsBtnObj[index].SetActive(false);
                _okBtnObj[index].SetActive(true);
                _selectedBack[index].enabled = true;
                _selectedSpr[index].enabled = true;
            }
        });
    }

    public InstantItemData[] GetSelectedInstantItem()
    {
        // Returns null when nothing is chosen, and in that case no gold is deducted.
        if (_selectedList.Count <= 0)
            return null;

        InstantItemData[] data = new InstantItemData[_selectedList.Count];

        for (int i = 0; i < _selectedList.Count; ++i)
        {
            data[i] = _itemList[_selectedList[i]];
        }
        // Deducts the committed gold by passing the negated total, e.g. two picks of 200 and 150
        // pass -350.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(-_tempPrice);

        return data;
    }
}
