/// <summary>
/// T_user_has_item: server row, user item and its quantity. Values are kept as the server's strings.
/// </summary>
public class T_user_has_item
{
	public string item_id;
	public string quantity;

	public T_user_has_item()
	{
	}

	public T_user_has_item(
		string item_id,
		string quantity)
	{
		this.item_id = item_id;
		this.quantity = quantity;
	}
}
