using System.Collections;
using System.Collections.Generic;
using System.Text;
using Billing;

/// <summary>
/// 인앱 결제 (고기, 하트, 패키지, 광고 제거).
/// </summary>
public class InappManager : SingletonMonoBehaviour<InappManager>
{
    private readonly string[] _tables = { "store", "package", "noads" };

    private Dictionary<PURCHASE_KIND, string> _productIds = new Dictionary<PURCHASE_KIND, string>();
    private List<PRODUCT_INFO> _productInfo = new List<PRODUCT_INFO>();
    private StringBuilder _sb = new StringBuilder();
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
            _sb.Length = 0;
            List<Hashtable> listHash = SingletonMonoBehaviour<GameData>.Instance.GetGameData(_sb.Append("select * from ").Append(_tables[t]).ToString());
            for (int i = 0; i < listHash.Count; ++i)
            {
                if (listHash[i]["storeid"] != null && !string.IsNullOrEmpty(listHash[i]["storeid"].ToString()))
                    _productIds[(PURCHASE_KIND)System.Convert.ToInt32(listHash[i]["index"].ToString())] = listHash[i]["storeid"].ToString();
            }
        }

        Store.Initialize(_productIds.Values, (bool result) => { _isInit = result; });
    }

    public void InappPurchase(PURCHASE_KIND kind)
    {
        string productId;
        if (!_isInit || !_productIds.TryGetValue(kind, out productId))
            return;

        Store.Purchase(productId, (bool paid) =>
        {
            if (paid)
            {
                // TODO: J16/J17 grant the product (meat, hearts, package, no-ads)
            }
        });
    }

    /// <summary>
    /// 스토어 상품 정보 (현지 가격). 스토어가 가격을 주지 않으면 비어 있고, 상점은 테이블 가격을 쓴다.
    /// </summary>
    public List<PRODUCT_INFO> LogMetaData()
    {
        return _productInfo;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
