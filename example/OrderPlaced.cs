namespace Example
{
	/// <summary>
	/// An order taken from the input.
	/// </summary>
	public class OrderPlaced
	{
		public string OrderId { get; set; }
		public int Quantity { get; set; }
	}
}
