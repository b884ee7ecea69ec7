// Stand-in for Prime31's GoogleSkuInfo (a product's store listing): not its code.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;
}
