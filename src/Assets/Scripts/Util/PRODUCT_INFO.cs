/// <summary>
/// Holds one product's price, display price string, id and receipt flag; the constructor sets
/// _presentCount to zero and _purchaseKind to NONE.
/// </summary>
public struct PRODUCT_INFO {
    public decimal _price;
    public string  _priceString;
    public string  _id;
    public bool    _hasReceipt;
    public int     _presentCount;
    public PURCHASE_KIND _purchaseKind;

    public PRODUCT_INFO(decimal price, string priceString, string id, bool hasReceipt) {
        _price        = price;
        _priceString  = priceString;
        _id           = id;
        _hasReceipt   = hasReceipt;
        _presentCount = 0;
        _purchaseKind = PURCHASE_KIND.NONE;
    }
}
