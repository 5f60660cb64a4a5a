// Stand-in for Prime31's GoogleSkuInfo: details of a product; the billing stand-in reports none.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string description;
}
