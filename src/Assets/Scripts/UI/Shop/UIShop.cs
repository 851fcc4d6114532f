/*
 * Runs an in-game shop popup. Its item, package and no-ads entries come from three database tables
 * read through GameData, and its prices come from the product list returned by InappManager. Awake
 * (and later RefreshCulture) parse the tables into dictionaries keyed by PURCHASE_KIND, fill the
 * count labels, then call RefreshPrice, which fetches the product list into _info for CheckNoAds
 * and SetPackageInfo to read. Open refreshes packages and the no-ads button, shows the popup and
 * scrolls both lists to stored offsets. Button handlers store the chosen kind in a field and show
 * a confirm popup, whose callback reads that field to buy; all text is built in one shared
 * StringBuilder.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class UIShop : SingletonMonoBehaviour<UIShop>
{
    public GameObject       _popup              = null;
    public UILabel          _specialTitle       = null;

    public UIButtonClick[]  _packageBtn          = null;
    public GameObject[]     _lockObj            = null;
    public UILabel[]        _packagePrice       = null;
    public UILabel[]        _lockTier           = null;
    public UILabel[]        _weaponLabel        = null;
    public UILabel[]        _soldierLabel       = null;
    public UILabel[]        _meatLabel          = null;

    public UILabel[]        _count              = null;
    public UILabel[]        _addCount           = null;
    public UILabel[]        _price              = null;

    public UISprite[]       _noAds              = null;
    public UILabel          _noAdsPrice         = null;

    public UIButtonClick    _noAdsBtn           = null;

    public GameObject[]     _iosObjs            = null;

    /// <summary>
    /// Selected item kind, carried from ClickPurchase to the meat, heart or coin confirm callback;
    /// reset to NONE when Open runs and after the meat, heart and coin callbacks act on it.
    /// </summary>
    private PURCHASE_KIND   _currentPurchaseKind        = PURCHASE_KIND.NONE;
    /// <summary>
    /// Selected package or no-ads kind, kept apart from _currentPurchaseKind so the two flows don't
    /// overwrite each other's choice between click and confirmation.
    /// </summary>
    private PURCHASE_KIND   _packagePurchaseKind        = PURCHASE_KIND.NONE;

    /// <summary>
    /// Rows of the store table keyed by their index column cast to PURCHASE_KIND; RefreshPrice,
    /// GetPresentCount and the coin purchase all read it.
    /// </summary>
    private Dictionary<PURCHASE_KIND, PRESENT_INFO> _presentInfo        = null;
    private Dictionary<PURCHASE_KIND, PACKAGE_INFO> _packageInfo        = null;
    private Dictionary<PURCHASE_KIND, PACKAGE_INFO> _noadsInfo          = null;

    /// <summary>
    /// Shared scratch buffer; every user sets Length to 0 before appending, so no text may be kept
    /// in it across calls.
    /// </summary>
    private StringBuilder   _sb                         = new StringBuilder();

    private readonly string[] _packageSprNames          = { "shop_pack1", "shop_pack2", "shop_pack3" };
    private readonly Color[] _packagelabelColor         = { new Color(0.0f, 0.408f, 0.408f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f) };

    /// <summary>
    /// Product list from InappManager, set by RefreshPrice; CheckNoAds and SetPackageInfo match
    /// each entry's _id against table store ids to show its price string.
    /// </summary>
    public List<PRODUCT_INFO>   _info                   { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // Every object in _iosObjs starts hidden when the shop wakes.
        for (int i = 0; i < _iosObjs.Length; ++i)
        {
            _iosObjs[i].SetActive(false);
        }

        _sb.Length = 0;
        // Each package row becomes a PACKAGE_INFO; Convert.ToInt32 throws on a non-numeric cell,
        // and Add throws if two rows share an index.
        List<Hashtable> listHash = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from package").ToString());
        _packageInfo         = new Dictionary<PURCHASE_KIND, PACKAGE_INFO>();
        for (int i = 0; i < listHash.Count; ++i)
        {
            PACKAGE_INFO info       = new PACKAGE_INFO();

            _sb.Length              = 0;
            info._index             = Convert.ToInt32(listHash[i][_sb.Append("index").ToString()].ToString());

            _sb.Length              = 0;
            info._name              = listHash[i][_sb.Append("name").ToString()].ToString();

            _sb.Length              = 0;
            info._weaponId          = Convert.ToInt32(listHash[i][_sb.Append("weaponid").ToString()].ToString());

            _sb.Length              = 0;
            info._soldierId         = Convert.ToInt32(listHash[i][_sb.Append("soldierid").ToString()].ToString());

            _sb.Length              = 0;
            info._soldierCount      = Convert.ToInt32(listHash[i][_sb.Append("count2").ToString()].ToString());

            _sb.Length              = 0;
            info._meatCount         = Convert.ToInt32(listHash[i][_sb.Append("meatcount").ToString()].ToString());

            _sb.Length              = 0;
            // Price goes through GameManager.CultureNumeric rather than Convert, unlike the
            // integer columns.
            info._price             = GameManager.CultureNumeric(listHash[i][_sb.Append("price").ToString()].ToString());

            _sb.Length              = 0;
            info._storeId           = listHash[i][_sb.Append("storeid").ToString()].ToString();

            _sb.Length              = 0;
            info._unlockTier        = Convert.ToInt32(listHash[i][_sb.Append("unlocktier").ToString()].ToString());

            _sb.Length              = 0;
            info._type              = (PURCHASE_KIND)Convert.ToInt32(listHash[i][_sb.Append("purchasekind").ToString()].ToString());

            // The row's own index column, not its position, is the key, so CheckPackage later
            // finds PACKAGE1 to PACKAGE3 only if rows carry those index values.
            _packageInfo.Add((PURCHASE_KIND)info._index, info);
        }

        _sb.Length = 0;
        listHash = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from store").ToString());
        _presentInfo    = new Dictionary<PURCHASE_KIND, PRESENT_INFO>();
        for (int i = 0; i < listHash.Count; ++i)
        {
            PRESENT_INFO info   = new PRESENT_INFO();
            _sb.Length          = 0;
            info._index         = Convert.ToInt32(listHash[i][_sb.Append("index").ToString()].ToString());
            _sb.Length          = 0;
            info._name          = listHash[i][_sb.Append("name").ToString()].ToString();
            _sb.Length          = 0;
            info._count         = Convert.ToInt32(listHash[i][_sb.Append("count").ToString()].ToString());
            _sb.Length          = 0;
            info._addCount      = Convert.ToInt32(listHash[i][_sb.Append("addcount").ToString()].ToString());
            _sb.Length          = 0;
            info._type          = (PRICE_TYPE)Convert.ToInt32(listHash[i][_sb.Append("purchasekind").ToString()].ToString());
            _sb.Length          = 0;
            info._price         = GameManager.CultureNumeric(listHash[i][_sb.Append("price").ToString()].ToString());
            _sb.Length          = 0;
            // A null or empty storeid cell becomes string.Empty, so the later _storeId.Equals
            // calls in RefreshPrice never run on null.
            if (listHash[i][_sb.Append("storeid").ToString()] != null && !string.IsNullOrEmpty(listHash[i][_sb.ToString()].ToString()))
                info._storeId   = listHash[i][_sb.ToString()].ToString();
            else
                info._storeId   = string.Empty;
            _sb.Length          = 0;

            // Store row index becomes the key, and the label loops below rely on keys from 0
            // upward.
            _presentInfo.Add((PURCHASE_KIND)info._index, info);
        }

        _sb.Length = 0;
        listHash = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from noads").ToString());
        _noadsInfo      = new Dictionary<PURCHASE_KIND, PACKAGE_INFO>();
        for (int i = 0; i < listHash.Count; ++i)
        {
            PACKAGE_INFO info   = new PACKAGE_INFO();
            _sb.Length          = 0;
            info._index         = Convert.ToInt32(listHash[i][_sb.Append("index").ToString()].ToString());
            _sb.Length          = 0;
            // Only index and storeid are read for no-ads rows; CheckNoAds looks up the NOADS key.
            info._storeId       = listHash[i][_sb.Append("storeid").ToString()].ToString();

            _noadsInfo.Add((PURCHASE_KIND)info._index, info);
        }

        int count = 0;
        // Label slot i shows the store row whose index is i, so the store table needs indices 0 to
        // _count.Length - 1 or the lookup throws KeyNotFoundException; {0:#,##0} groups digits,
        // e.g. 12000 shows as 12,000 in a culture using commas.
        for (int i = 0; i < _count.Length; ++i)
        {
            _sb.Length = 0;
            count = _presentInfo[(PURCHASE_KIND)i]._count;
            _count[i].text = _sb.AppendFormat("{0:#,##0}", count).ToString();
        }

        for (int i = 0; i < _addCount.Length; ++i)
        {
            _sb.Length = 0;
            count = _presentInfo[(PURCHASE_KIND)i]._addCount;
            // A zero or negative bonus leaves the label blank instead of showing 0.
            if (count > 0)
                _addCount[i].text = _sb.AppendFormat("{0:#,##0}", count).ToString();
            else
                _addCount[i].text = string.Empty;
        }

        // Must follow the store load, since RefreshPrice walks _presentInfo and fills _info, which
        // Open's checks need.
        RefreshPrice();

        // Both scroll helpers are initialised here before Open calls SetFocus on them.
        _focus.Init();
        _packageFocus.Init();
        // Snapping the package list onto a child calls OnFinished with that child's object.
        _packageCenterOnChild.onCenter = OnFinished;
    }

    /// <summary>
    /// Rebuilds the package and store dictionaries, count labels and prices the same way Awake
    /// does, re-parsing price columns through CultureNumeric; the no-ads dictionary and the
    /// onCenter hook set in Awake are left as they are.
    /// </summary>
    public void RefreshCulture()
    {
        _sb.Length = 0;
        List<Hashtable> listHash = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from package").ToString());
        if (_packageInfo != null)
            _packageInfo.Clear();
        _packageInfo = new Dictionary<PURCHASE_KIND, PACKAGE_INFO>();
        for (int i = 0; i < listHash.Count; ++i)
        {
            PACKAGE_INFO info = new PACKAGE_INFO();

            _sb.Length = 0;
            info._index = Convert.ToInt32(listHash[i][_sb.Append("index").ToString()].ToString());

            _sb.Length = 0;
            info._name = listHash[i][_sb.Append("name").ToString()].ToString();

            _sb.Length = 0;
            info._weaponId = Convert.ToInt32(listHash[i][_sb.Append("weaponid").ToString()].ToString());

            _sb.Length = 0;
            info._soldierId = Convert.ToInt32(listHash[i][_sb.Append("soldierid").ToString()].ToString());

            _sb.Length = 0;
            info._soldierCount = Convert.ToInt32(listHash[i][_sb.Append("count2").ToString()].ToString());

            _sb.Length = 0;
            info._meatCount = Convert.ToInt32(listHash[i][_sb.Append("meatcount").ToString()].ToString());

            _sb.Length = 0;
            info._price = GameManager.CultureNumeric(listHash[i][_sb.Append("price").ToString()].ToString());

            _sb.Length = 0;
            info._storeId = listHash[i][_sb.Append("storeid").ToString()].ToString();

            _sb.Length = 0;
            info._unlockTier = Convert.ToInt32(listHash[i][_sb.Append("unlocktier").ToString()].ToString());

            _sb.Length = 0;
            info._type = (PURCHASE_KIND)Convert.ToInt32(listHash[i][_sb.Append("purchasekind").ToString()].ToString());

            _packageInfo.Add((PURCHASE_KIND)info._index, info);
        }

        _sb.Length = 0;
        listHash = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from store").ToString());
        if (_presentInfo != null)
            _presentInfo.Clear();
        _presentInfo = new Dictionary<PURCHASE_KIND, PRESENT_INFO>();
        for (int i = 0; i < listHash.Count; ++i)
        {
            PRESENT_INFO info = new PRESENT_INFO();
            _sb.Length = 0;
            info._index = Convert.ToInt32(listHash[i][_sb.Append("index").ToString()].ToString());
            _sb.Length = 0;
            info._name = listHash[i][_sb.Append("name").ToString()].ToString();
            _sb.Length = 0;
            info._count = Convert.ToInt32(listHash[i][_sb.Append("count").ToString()].ToString());
            _sb.Length = 0;
            info._addCount = Convert.ToInt32(listHash[i][_sb.Append("addcount").ToString()].ToString());
            _sb.Length = 0;
            info._type = (PRICE_TYPE)Convert.ToInt32(listHash[i][_sb.Append("purchasekind").ToString()].ToString());
            _sb.Length = 0;
            info._price = GameManager.CultureNumeric(listHash[i][_sb.Append("price").ToString()].ToString());
            _sb.Length = 0;
            if (listHash[i][_sb.Append("storeid").ToString()] != null && !string.IsNullOrEmpty(listHash[i][_sb.ToString()].ToString()))
                info._storeId = listHash[i][_sb.ToString()].ToString();
            else
                info._storeId = string.Empty;
            _sb.Length = 0;

            _presentInfo.Add((PURCHASE_KIND)info._index, info);
        }

        int count = 0;
        for (int i = 0; i < _count.Length; ++i)
        {
            _sb.Length = 0;
            count = _presentInfo[(PURCHASE_KIND)i]._count;
            _count[i].text = _sb.AppendFormat("{0:#,##0}", count).ToString();
        }

        for (int i = 0; i < _addCount.Length; ++i)
        {
            _sb.Length = 0;
            count = _presentInfo[(PURCHASE_KIND)i]._addCount;
            if (count > 0)
                _addCount[i].text = _sb.AppendFormat("{0:#,##0}", count).ToString();
            else
                _addCount[i].text = string.Empty;
        }

        // Called again so store prices replace the re-parsed table prices wherever products match.
        RefreshPrice();

        _focus.Init();
        _packageFocus.Init();
    }

    /// <summary>
    /// Fetches the product list, writes present count and kind into each product matched by store
    /// id, then fills the _price labels from the store rows.
    /// </summary>
    public void RefreshPrice()
    {
        _info = SingletonMonoBehaviour<InappManager>.Instance.LogMetaData();

        var listIter = _presentInfo.Values.GetEnumerator();
        for (int i = 0; i < _info.Count; ++i)
        {
            while (listIter.MoveNext())
            {
                PRESENT_INFO presentInfo = listIter.Current;
                if (_info[i]._id.Equals(presentInfo._storeId))
                {
                    PRODUCT_INFO productInfo = _info[i];
                    // Present count is base plus bonus, e.g. count 1000 with addcount 200 gives
                    // 1200.
                    productInfo._presentCount = presentInfo._count + presentInfo._addCount;
                    productInfo._purchaseKind = (PURCHASE_KIND)presentInfo._index;
                    // The edited copy is written back into the list slot.
                    _info[i] = productInfo;
                    break;
                }
            }
        }

        listIter = _presentInfo.Values.GetEnumerator();
        int idx = 0;
        bool isEnabledStore = false;
        // idx advances once per product a row matches and once for a row with no match, so _price
        // needs at least as many entries as the store table has rows.
        while (listIter.MoveNext())
        {
            PRESENT_INFO presentInfo = listIter.Current;
            isEnabledStore = false;
            for (int j = 0; j < _info.Count; ++j)
            {
                if (presentInfo._storeId.Equals(_info[j]._id))
                {
                    isEnabledStore = true;
                    _price[idx++].text = _info[j]._priceString;

                }
            }

            // Rows with no matching product show the table price with digit grouping, e.g. 3000
            // becomes 3,000.
            if (!isEnabledStore)
            {
                _sb.Length = 0;
                _sb.AppendFormat("{0:#,##0}", presentInfo._price);

                _price[idx++].text = _sb.ToString();
            }
        }
    }

    /// <summary>
    /// Returns count plus bonus for a store row, or 0 when kind has no row.
    /// </summary>
    public int GetPresentCount(PURCHASE_KIND kind)
    {
        if (_presentInfo.ContainsKey(kind))
            return _presentInfo[kind]._count + _presentInfo[kind]._addCount;

        return 0;
    }

    /// <summary>
    /// Null means no package row has that kind as its index.
    /// </summary>
    public PACKAGE_INFO? GetPackageIinfo(PURCHASE_KIND kind)
    {
        if (_packageInfo.ContainsKey(kind))
            return _packageInfo[kind];
        return null;
    }

    /// <summary>
    /// CheckPackage must run before the package scroll below, since it sets _packageFocusKind; both
    /// checks also read _info, so RefreshPrice must have run first.
    /// </summary>
    public void Open(SHOP_FOCUS_KIND kind)
    {
        CheckPackage();
        CheckNoAds();

        _popup.SetActive(true);
        _currentPurchaseKind    = PURCHASE_KIND.NONE;

        RefreshNoadsSpr();

        // kind.ToInt() indexes _focuses, which holds four offsets, so only values 0 to 3 are
        // valid.
        _focus.SetFocus(_focuses[kind.ToInt()]);
        _packageFocus.SetFocus(_packageFocuses[_packageFocusKind.ToInt()]);
    }

    public void RefreshNoadsSpr()
    {
        // The sprites stay enabled while the no-banner flag is false.
        bool isNoads = !SingletonMonoBehaviour<GameManager>.Instance._playData._isNoBanner;
        for (int i = 0; i < _noAds.Length; ++i)
            _noAds[i].enabled = isNoads;
    }

    /// <summary>
    /// param is the button's kind as an integer string, and Convert.ToInt32 throws if it is not
    /// one; each group opens a confirm popup with its message filled with the present count, and
    /// the callback reads _currentPurchaseKind.
    /// </summary>
    private void ClickPurchase(string param)
    {
        _currentPurchaseKind = (PURCHASE_KIND)Convert.ToInt32(param);

        switch (_currentPurchaseKind)
        {
            case PURCHASE_KIND.MEAT1:
            case PURCHASE_KIND.MEAT2:
            case PURCHASE_KIND.MEAT3:
            case PURCHASE_KIND.MEAT4:
            case PURCHASE_KIND.MEAT5:
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(13), GetPresentCount(_currentPurchaseKind)), BUTTON_KIND.OK_CANCEL, OnClickPurchaseMeat);
                break;
            case PURCHASE_KIND.COIN1:
            case PURCHASE_KIND.COIN2:
            case PURCHASE_KIND.COIN3:
            case PURCHASE_KIND.COIN4:
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(15), GetPresentCount(_currentPurchaseKind)), BUTTON_KIND.OK_CANCEL, OnClickPurchaseCoin);
                break;
            case PURCHASE_KIND.HEART1:
            case PURCHASE_KIND.HEART2:
            case PURCHASE_KIND.HEART3:
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(14), GetPresentCount(_currentPurchaseKind)), BUTTON_KIND.OK_CANCEL, OnClickPurchaseHeart);
                break;
        }
    }

    /// <summary>
    /// param is not read; the kind is set to NOADS.
    /// </summary>
    private void ClickNoAds(string param)
    {
        _packagePurchaseKind = PURCHASE_KIND.NOADS;

        SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(88), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(131)), BUTTON_KIND.OK_CANCEL, OnClickPurchaseNoads);
    }

    /// <summary>
    /// Only PACKAGE1 to PACKAGE3 open a popup, each filling message 88 with the package's own
    /// message.
    /// </summary>
    private void ClickPurchasePackage(string param)
    {
        _packagePurchaseKind = (PURCHASE_KIND)Convert.ToInt32(param);

        switch (_packagePurchaseKind)
        {
            case PURCHASE_KIND.PACKAGE1:
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(88), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(85)), BUTTON_KIND.OK_CANCEL, OnClickPurchasePackage);
                break;
            case PURCHASE_KIND.PACKAGE2:
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(88), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(86)), BUTTON_KIND.OK_CANCEL, OnClickPurchasePackage);
                break;
            case PURCHASE_KIND.PACKAGE3:
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(string.Format(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(88), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(87)), BUTTON_KIND.OK_CANCEL, OnClickPurchasePackage);
                break;
        }
    }

    private void ClickRestore(string param)
    {
    }

    private void OnClickPurchaseNoads(bool value)
    {
        SingletonMonoBehaviour<InappManager>.Instance.InappPurchase(_packagePurchaseKind);
    }

    private void OnClickPurchasePackage(bool value)
    {
        SingletonMonoBehaviour<InappManager>.Instance.InappPurchase(_packagePurchaseKind);
    }

    private void OnClickPurchaseMeat(bool value)
    {
        SingletonMonoBehaviour<InappManager>.Instance.InappPurchase(_currentPurchaseKind);
        _currentPurchaseKind = PURCHASE_KIND.NONE;
    }

    private void OnClickPurchaseHeart(bool value)
    {
        SingletonMonoBehaviour<InappManager>.Instance.InappPurchase(_currentPurchaseKind);
        _currentPurchaseKind = PURCHASE_KIND.NONE; 
    }

    /// <summary>
    /// Coins are bought with meat inside the game, not through InappManager: CalcPriceMeat gets the
    /// row's price truncated to int, and a negative result stops with message 16.
    /// </summary>
    private void OnClickPurchaseCoin(bool value)
    {
        var present         = _presentInfo[_currentPurchaseKind];

        int result          = SingletonMonoBehaviour<GameManager>.Instance.CalcPriceMeat((int)present._price);
        // Message 16 gets the negated result, e.g. a result of -30 shows 30.
        if (result < 0)
        {
            _sb.Length = 0;
            SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(16), -result).ToString(), BUTTON_KIND.OK);
            _currentPurchaseKind = PURCHASE_KIND.NONE;
            return;
        }

        // Only COIN1 to COIN4 send an analytics event; other kinds go straight to the balance
        // updates.
        switch (_currentPurchaseKind)
        {
            case PURCHASE_KIND.COIN1:
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.COIN1_BUY);
                break;
            case PURCHASE_KIND.COIN2:
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.COIN2_BUY);
                break;
            case PURCHASE_KIND.COIN3:
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.COIN3_BUY);
                break;
            case PURCHASE_KIND.COIN4:
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.COIN4_BUY);
                break;
        }
        // Coins rise by count plus bonus and meat falls by the same truncated price passed to
        // CalcPriceMeat; play info is saved before the confirmation message and the top info
        // refresh.
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetCoin(GetPresentCount(_currentPurchaseKind));
        SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance.SetMeat(-(int)present._price); 

        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();


        _sb.Length              = 0;
        SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(_sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(17), GetPresentCount(_currentPurchaseKind)).ToString(), BUTTON_KIND.OK);
        // Cleared only after the message, because GetPresentCount above still needs the kind.
        _currentPurchaseKind    = PURCHASE_KIND.NONE;
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
    }

    public void Close()
    {
        // Closing a popup that is already hidden does nothing.
        if (_popup.activeSelf)
            _popup.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #region Package Code
    /// <summary>
    /// Scroll offsets for the main list, indexed by SHOP_FOCUS_KIND in Open.
    /// </summary>
    private readonly float[] _focuses           = { 600.0f, 1000.0f, 1800.0f, 2400.0f };
    public float _focusPos;
    /// <summary>
    /// Scroll offsets for the package list, indexed by the SHOP_PACKAGE_FOCUS_KIND that
    /// CheckPackage picks.
    /// </summary>
    private readonly float[] _packageFocuses     = { 0.0f, 980.0f, 1600.0f };
    private SHOP_PACKAGE_FOCUS_KIND _packageFocusKind;
    public CScrollFocus     _focus;
    public CScrollFocus     _packageFocus;
    public UICenterOnChild  _packageCenterOnChild;
    /// <summary>
    /// Name of the last centred package child, so OnFinished skips repeat callbacks for the same
    /// child.
    /// </summary>
    private string          _prePackageName     = string.Empty;
    public UISprite[]       _dots;

    /// <summary>
    /// First entry colours inactive page dots, second the active one.
    /// </summary>
    private readonly Color[] _dotColor          = { new Color(0.447f, 0.447f, 0.447f, 1.0f), Color.white };
    /// <summary>
    /// Sets the title and lights one dot from _packageFocusKind; a kind outside the three cases
    /// leaves the title empty and dot 0 lit.
    /// </summary>
    public void OnSpringFinish()
    {
        int dotIndex        = 0;
        _sb.Length = 0;
        switch (_packageFocusKind)
        {
            case SHOP_PACKAGE_FOCUS_KIND.BEGINNER:
                dotIndex = 0;
                _sb.AppendFormat("{0} - {1}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(6), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(85));
                break;
            case SHOP_PACKAGE_FOCUS_KIND.NOVICE:
                dotIndex = 1;
                _sb.AppendFormat("{0} - {1}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(6), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(86));
                break;
            case SHOP_PACKAGE_FOCUS_KIND.MASTER:
                dotIndex = 2;
                _sb.AppendFormat("{0} - {1}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(6), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(87));
                break;
        }
        for (int i = 0; i < _dots.Length; ++i)
        {
            if (i != dotIndex)
                _dots[i].color = _dotColor[0];
            else
                _dots[i].color = _dotColor[1];
        }
        _specialTitle.text = _sb.ToString();
    }

    /// <summary>
    /// Registered in Awake as the centre callback; maps the centred child's object name to a dot
    /// and title, so the package children must be named Beginner, Novice and Master, and any other
    /// name leaves the title empty with dot 0 lit.
    /// </summary>
    private void OnFinished(GameObject obj)
    {
        if (obj.name.Equals(_prePackageName))
            return;
        _prePackageName    = obj.name;
        _sb.Length = 0;
        int dotIndex        = 0;
        switch (_prePackageName)
        {
            case "Beginner":
                dotIndex            = 0;
                _sb.AppendFormat("{0} - {1}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(6), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(85));
                break;
            case "Novice":
                dotIndex            = 1;
                _sb.AppendFormat("{0} - {1}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(6), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(86));
                break;
            case "Master":
                dotIndex            = 2;
                _sb.AppendFormat("{0} - {1}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(6), SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(87));
                break;
        }

        for (int i = 0; i < _dots.Length; ++i)
        {
            if (i != dotIndex)
                _dots[i].color = _dotColor[0];
            else
                _dots[i].color = _dotColor[1];
        }
        _specialTitle.text = _sb.ToString();
    }
    #endregion 

    /// <summary>
    /// Needs the NOADS row in _noadsInfo, else KeyNotFoundException, and _info from RefreshPrice;
    /// the price label keeps its old text when no product id matches.
    /// </summary>
    public void CheckNoAds()
    {
        _noAdsBtn.SetActive(!SingletonMonoBehaviour<GameManager>.Instance._playData._isNoBanner);

        for (int j = 0; j < _info.Count; ++j)
        {
            if (_noadsInfo[PURCHASE_KIND.NOADS]._storeId.Equals(_info[j]._id))
                _noAdsPrice.text = _info[j]._priceString;
        }
    }

    /// <summary>
    /// Fills all three package slots, then sets _packageFocusKind to the first package not yet
    /// bought; when all three are bought it stays on MASTER.
    /// </summary>
    public void CheckPackage()
    {
        int myTier    = SingletonMonoBehaviour<GameManager>.Instance._playData._tier;

        int beginnerTier        = _packageInfo[PURCHASE_KIND.PACKAGE1]._unlockTier;
        int noviceTier          = _packageInfo[PURCHASE_KIND.PACKAGE2]._unlockTier;
        int masterTier          = _packageInfo[PURCHASE_KIND.PACKAGE3]._unlockTier;

        string language         = string.Empty;
        string weaponLanguage   = string.Empty;
        // Soldier names use the name column for KOR and name_eng for every other language, while
        // weapon names use a per-language column with name_eng as the default.
        switch (SingletonMonoBehaviour<MessageManager>.Instance._language)
        {
            case LANGUAGE.KOR:
                language = "name";
                weaponLanguage = "name";
                break;
            case LANGUAGE.ENG:
                language = "name_eng";
                weaponLanguage = "name_eng";
                break;
            case LANGUAGE.ESP:
                language = "name_eng";
                weaponLanguage = "name_esp";
                break;
            case LANGUAGE.FRE:
                language = "name_eng";
                weaponLanguage = "name_fre";
                break;
            case LANGUAGE.DEA:
                language = "name_eng";
                weaponLanguage = "name_dea";
                break;
            case LANGUAGE.POR:
                language = "name_eng";
                weaponLanguage = "name_por";
                break;
            case LANGUAGE.RUS:
                language = "name_eng";
                weaponLanguage = "name_rus";
                break;
            case LANGUAGE.JAP:
                language = "name_eng";
                weaponLanguage = "name_jap";
                break;
            case LANGUAGE.CHN:
                language = "name_eng";
                weaponLanguage = "name_chn";
                break;
            case LANGUAGE.THA:
                language = "name_eng";
                weaponLanguage = "name_tha";
                break;
            case LANGUAGE.IDS:
                language = "name_eng";
                weaponLanguage = "name_ids";
                break;
            case LANGUAGE.VIT:
                language = "name_eng";
                weaponLanguage = "name_vit";
                break;
            case LANGUAGE.ITA:
                language = "name_eng";
                weaponLanguage = "name_ita";
                break;
            default:
                language = "name_eng";
                weaponLanguage = "name_eng";
                break;
        }

        SetPackageInfo(beginnerTier, _packageInfo[PURCHASE_KIND.PACKAGE1], language, weaponLanguage);
        SetPackageInfo(noviceTier, _packageInfo[PURCHASE_KIND.PACKAGE2], language, weaponLanguage);
        SetPackageInfo(masterTier, _packageInfo[PURCHASE_KIND.PACKAGE3], language, weaponLanguage);

        if (!SingletonMonoBehaviour<GameManager>.Instance._playData._package1)
            _packageFocusKind = SHOP_PACKAGE_FOCUS_KIND.BEGINNER;
        else if (!SingletonMonoBehaviour<GameManager>.Instance._playData._package2)
            _packageFocusKind = SHOP_PACKAGE_FOCUS_KIND.NOVICE;
        else if (!SingletonMonoBehaviour<GameManager>.Instance._playData._package3)
            _packageFocusKind = SHOP_PACKAGE_FOCUS_KIND.MASTER;
        else
            _packageFocusKind = SHOP_PACKAGE_FOCUS_KIND.MASTER;

    }

    /// <summary>
    /// A package is locked while its unlock tier is above the player's tier, e.g. unlock tier 5
    /// with player tier 3 stays locked, while tier 5 with tier 5 is open.
    /// </summary>
    private void SetPackageInfo(int lockTier, PACKAGE_INFO info, string language, string weaponlanguage)
    {
        bool isLock = false;
        if (lockTier > SingletonMonoBehaviour<GameManager>.Instance._playData._tier)
            isLock = true;

        int idx = 0;
        bool isBuy = false;
        // Index 12, 13 and 14 pick slots 0, 1 and 2 with their bought flags; any other index falls
        // to slot 0 as not bought.
        switch (info._index)
        {
            case 12:
                idx = 0;
                isBuy = SingletonMonoBehaviour<GameManager>.Instance._playData._package1;
                break;
            case 13:
                idx = 1;
                isBuy = SingletonMonoBehaviour<GameManager>.Instance._playData._package2;
                break;
            case 14:
                idx = 2;
                isBuy = SingletonMonoBehaviour<GameManager>.Instance._playData._package3;
                break;
        }

        _packageBtn[idx].SetActive(!isLock);
        _packagePrice[idx].enabled = !isLock;
        _lockObj[idx].SetActive(isLock);
        // Locked: button and price are hidden and the lock object shows message 83 filled with the
        // unlock tier.
        if (isLock)
        {
            _sb.Length = 0;
            _lockTier[idx].text = _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(83), info._unlockTier).ToString();
        }
        else
        {
            // Unlocked and not bought: the price label takes the first matching product's price
            // string and keeps its old text when none matches; bought: the button is hidden and
            // the label shows message 105.
            if (!isBuy)
            {
                _sb.Length = 0;
                for (int j = 0; j < _info.Count; ++j)
                {
                    if (info._storeId.Equals(_info[j]._id))
                    {
                        _packagePrice[idx].text = _info[j]._priceString;
                        break;
                    }
                }
            }
            else
            {
                _packageBtn[idx].SetActive(false);
                _packagePrice[idx].text = SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(105);
            }
        }

        _sb.Length = 0;
        // Weapon name comes from the first row of the weapon query in the chosen weapon column;
        // indexing [0] needs that row to exist.
        _weaponLabel[idx].text = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from weapon where id = '{0}'", info._weaponId).ToString())[0][weaponlanguage].ToString();

        _sb.Length = 0;
        // Message 84 gets the soldier name from the language column and the soldier count.
        _soldierLabel[idx].text = _sb.AppendFormat(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(84), SingletonMonoBehaviour<GameData>.Instance.GetGameData(string.Format("select * from soldier where id = '{0}", info._soldierId))[0][language].ToString(), info._soldierCount).ToString();
        _sb.Length = 0;
        // Meat line is message 9, then x, then the count, e.g. message 9 x 500.
        _meatLabel[idx].text = _sb.AppendFormat("{0} x {1}", SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(9), info._meatCount).ToString();
    }
}
