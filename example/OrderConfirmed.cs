namespace Example
{
	/// <summary>
	/// Sent for each valid order.
	/// </summary>
	public class OrderConfirmed
	{
		public string OrderId { get; set; }
	}
}
