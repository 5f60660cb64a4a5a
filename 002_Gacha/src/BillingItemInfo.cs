/// <summary>
/// Holds one purchasable item as filled by ParseJson. billingId comes from product_id and productId
/// from platform_product_id. It also carries price and num (jewel) with their base values, a start
/// and end time, a sort order, a banner image name and confirm text.
/// </summary>
public struct BillingItemInfo
{
    public enum TYPE
    {
        CONSUME,
        NO_CONSUME
    }

    public string billingId;

    public string productId;

    public int price;

    public int basePrice;

    public BillingItemInfo.TYPE type;

    public int num;

    public int baseNum;

    public long startAt;

    public long endAt;

    public int order;

    public string imageName;

    public string dialogText;

    public BillingItemInfo(string _id, string _pid, int _p, int _basep, int _num, int _basenum, BillingItemInfo.TYPE _t, long _start, long _end, int _order, string _image, string _text)
    {
        this.billingId = _id;
        this.productId = _pid;
        this.type = _t;
        this.price = _p;
        this.basePrice = _basep;
        this.num = _num;
        this.baseNum = _basenum;
        this.startAt = _start;
        this.endAt = _end;
        this.order = _order;
        this.imageName = _image;
        this.dialogText = _text;
    }
}
