namespace Example
{
	using MessageHandler.Runtime.AtomicProcessing;

	/// <summary>
	/// Prints each order, rejects one without a quantity, and confirms the others.
	/// </summary>
	public class OrderPlacedHandler : IHandle<OrderPlaced>
	{
		public Task Handle(OrderPlaced message, IHandlerContext context)
		{
			Console.WriteLine($"handled: order {message.OrderId}, quantity {message.Quantity}");
			if (message.Quantity <= 0)
			{
				throw new InvalidOperationException($"Order {message.OrderId} has no quantity");
			}
			return context.SendAsync(new OrderConfirmed { OrderId = message.OrderId });
		}
	}
}
