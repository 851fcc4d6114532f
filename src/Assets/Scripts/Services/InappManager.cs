/*
 * Sells store products and grants their contents. Init reads product rows from three game-data
 * tables, maps each row's index to its store id and hands the ids to the store. The store callback
 * records localized prices and refreshes the shop. InappPurchase buys the id for a kind. When
 * payment succeeds, Grant adds the items through FireBaseDatabaseManager, sends an Adjust event,
 * saves play info, refreshes the lobby header and shows a message. A package gives back meat or
 * coin for the parts the player cannot take.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Billing;

/// <summary>
/// 인앱 결제 (고기, 하트, 패키지, 광고 제거).
/// </summary>
public class InappManager : SingletonMonoBehaviour<InappManager>
{
    /// <summary>
    /// Each row's index column is cast to PURCHASE_KIND, so indexes in all three tables must match
    /// that enum.
    /// </summary>
    private readonly string[] _tables = { "store", "package", "noads" };

    private Dictionary<PURCHASE_KIND, string> _productIds = new Dictionary<PURCHASE_KIND, string>();
    private List<PRODUCT_INFO> _productInfo = new List<PRODUCT_INFO>();
    private StringBuilder _sb = new StringBuilder();
    /// <summary>
    /// Set only inside the store callback, so Init can run again until the store has answered.
    /// </summary>
    private bool _isInit;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Init()
    {
        if (_isInit)
            return;

        // 테이블의 storeid 가 스토어 상품 아이디.
        _productIds.Clear();
        for (int t = 0; t < _tables.Length; ++t)
        {
            // Clears the builder, which every query in this class reuses.
            _sb.Length = 0;
            List<Hashtable> listHash = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from ").Append(_tables[t]).ToString());
            for (int i = 0; i < listHash.Count; ++i)
            {
                // Rows with a missing or empty storeid are skipped, and a repeated index
                // overwrites the earlier id.
                if (listHash[i]["storeid"] != null && !string.IsNullOrEmpty(listHash[i]["storeid"].ToString()))
                    _productIds[(PURCHASE_KIND)System.Convert.ToInt32(listHash[i]["index"].ToString())] = listHash[i]["storeid"].ToString();
            }
        }

        // 스토어가 준 현지 가격으로 상점 가격 갱신.
        Store.Initialize(_productIds.Values, (IList<Product> products) =>
        {
            _isInit = true;
            _productInfo.Clear();
            for (int i = 0; i < products.Count; ++i)
                _productInfo.Add(new PRODUCT_INFO(products[i].Price, products[i].PriceString, products[i].Id, false));
            // Shop prices change only after the store answers.
            SingletonMonoBehaviour<UIShop>.Instance.RefreshPrice();
        });
    }

    public void InappPurchase(PURCHASE_KIND kind)
    {
        string productId;
        // A kind with no mapped id leaves productId null, and that null is still passed to the
        // store.
        _productIds.TryGetValue(kind, out productId);

        Store.Purchase(productId, (bool paid) =>
        {
            if (paid)
                Grant(kind);
            else
                SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(11), BUTTON_KIND.OK);
        });
    }

    /// <summary>
    /// 스토어 상품 정보 (현지 가격). 스토어 초기화 전에는 비어 있고, 상점은 테이블 가격을 쓴다.
    /// </summary>
    public List<PRODUCT_INFO> LogMetaData()
    {
        return _productInfo;
    }

    #region Grant
    // 결제된 상품 지급, 저장, 상단 정보 갱신.
    private void Grant(PURCHASE_KIND kind)
    {
        FireBaseDatabaseManager db = SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance;
        UIShop shop = SingletonMonoBehaviour<UIShop>.Instance;
        switch (kind)
        {
            case PURCHASE_KIND.MEAT1:
            case PURCHASE_KIND.MEAT2:
            case PURCHASE_KIND.MEAT3:
            case PURCHASE_KIND.MEAT4:
            case PURCHASE_KIND.MEAT5:
                db.SetMeat(shop.GetPresentCount(kind));
                // The Adjust event is found by offset from the first one. Example: MEAT3 is two
                // past MEAT1, so it sends the event two past MEAT1_BUY; both enums must therefore
                // list these entries in the same order.
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.MEAT1_BUY + (kind - PURCHASE_KIND.MEAT1));
                break;
            case PURCHASE_KIND.HEART1:
            case PURCHASE_KIND.HEART2:
            case PURCHASE_KIND.HEART3:
                db.SetHeart(shop.GetPresentCount(kind));
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.HEART1_BUY + (kind - PURCHASE_KIND.HEART1));
                break;
            case PURCHASE_KIND.PACKAGE1:
            case PURCHASE_KIND.PACKAGE2:
            case PURCHASE_KIND.PACKAGE3:
                GrantPackage(kind);
                break;
            case PURCHASE_KIND.NOADS:
                db.SetNoBanner(true);
                SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.NOADS);
                SingletonMonoBehaviour<LobbyUIPosManager>.Instance.Init();
                shop.CheckNoAds();
                shop.RefreshNoadsSpr();
                break;
        }

        // These steps run after every kind's grant, so the saved data and the header both include
        // it.
        SingletonMonoBehaviour<GameManager>.Instance.SavePlayInfo();
        SingletonMonoBehaviour<LobbyManager>.Instance.RefreshTopInfo();
        SingletonMonoBehaviour<MessagePopupManager>.Instance.PopupMessage(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(12), BUTTON_KIND.OK);
    }

    // 패키지: 무기, 병사, 고기. 이미 가진 무기, 더 가질 수 없는 병사는 가격을 돌려준다.
    private void GrantPackage(PURCHASE_KIND kind)
    {
        FireBaseDatabaseManager db = SingletonMonoBehaviour<FireBaseDatabaseManager>.Instance;
        PlayData playData = SingletonMonoBehaviour<GameManager>.Instance._playData;
        // .Value throws if the shop returns no package info for this kind.
        PACKAGE_INFO info = SingletonMonoBehaviour<UIShop>.Instance.GetPackageIinfo(kind).Value;
        int returnMeat = 0;
        int returnCoin = 0;

        // A weapon the player already owns is refunded at its table price instead of being
        // granted.
        if (playData.IsOwnWeapon(info._weaponId))
            ReturnUnitPrice("weapon", info._weaponId, ref returnMeat, ref returnCoin);
        else
            db.SetPurchaseWeapon(info._weaponId);

        // Each soldier is checked on its own, and every one that cannot be bought is refunded at
        // its price.
        for (int i = 0; i < info._soldierCount; ++i)
        {
            if (playData.CanPurchase(LEVEL_DATA_KIND.SOLDIER, info._soldierId))
                db.SetPurchaseSoldier(info._soldierId);
            else
                ReturnUnitPrice("soldier", info._soldierId, ref returnMeat, ref returnCoin);
        }

        // Package meat and refunded meat are added in one call, while coin is added only when some
        // refund was priced in coin.
        db.SetMeat(info._meatCount + returnMeat);
        if (returnCoin > 0)
            db.SetCoin(returnCoin);

        switch (kind)
        {
            case PURCHASE_KIND.PACKAGE1:
                db.PurchasePackage1(true);
                break;
            case PURCHASE_KIND.PACKAGE2:
                db.PurchasePackage2(true);
                break;
            case PURCHASE_KIND.PACKAGE3:
                db.PurchasePackage3(true);
                break;
        }
        // Uses the same offset rule as Grant: PACKAGE2 sends the event one past PACKAGE1_BUY.
        SingletonMonoBehaviour<AdjustManager>.Instance.SendEvent(ADJUST_EVENT.PACKAGE1_BUY + (kind - PURCHASE_KIND.PACKAGE1));
        SingletonMonoBehaviour<UIShop>.Instance.CheckPackage();

        // The refund popup opens only when something was actually refunded.
        if (returnMeat > 0 || returnCoin > 0)
            SingletonMonoBehaviour<ReturnPrice>.Instance.Open(SingletonMonoBehaviour<MessageManager>.Instance.GetMessage(132), returnMeat, returnCoin);
    }

    private void ReturnUnitPrice(string table, int id, ref int meat, ref int coin)
    {
        _sb.Length = 0;
        // Takes the first row returned for the id, parses its price through
        // GameManager.CultureNumeric, and uses the kind column to add the price to meat or coin.
        Hashtable row = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.AppendFormat("select * from {0} where id = '{1}'", table, id).ToString())[0];
        int price = (int)GameManager.CultureNumeric(row["price"].ToString());
        // Any price kind other than MEAT counts as coin.
        if ((PRICE_TYPE)System.Convert.ToInt32(row["kind"].ToString()) == PRICE_TYPE.MEAT)
            meat += price;
        else
            coin += price;
    }
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
