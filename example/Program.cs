// Reads "TypeName JSON" lines from standard input onto the "orders" queue, processes them with a
// pipeline that pulls from the broker's in-memory stand-in, then prints the confirmations and
// the dead letters.
using System.Text;
using Example;
using InMemoryTransport;
using MessageHandler.Runtime;
using MessageHandler.Runtime.AtomicProcessing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

// The queue is filled before the pipeline starts, so WhenEmpty below waits for every line read
// here. With no input it is already complete.
var orders = InMemoryQueue.Named("orders");
string line;
while ((line = Console.ReadLine()) != null)
{
	// Splits at the first space only, so the JSON may contain spaces; a line without a space is
	// skipped. For example, 'OrderPlaced {"OrderId":"A","Quantity":2}' gives the type OrderPlaced
	// and that JSON body.
	var parts = line.Split(' ', 2);
	if (parts.Length == 2)
	{
		orders.Send(new Dictionary<string, string> { ["MessageHandler.Type"] = parts[0] }, Encoding.UTF8.GetBytes(parts[1]));
	}
}

using var loggerFactory = LoggerFactory.Create(logging => logging.AddSimpleConsole(options => options.SingleLine = true));
var root = new ConfigurationRoot();
root.ServiceCollection.AddSingleton(loggerFactory).AddLogging();
// Handlers' sends go to the confirmations queue, which is read only after the pipeline stops.
root.ServiceCollection.AddSingleton<IDispatchMessages>(new InMemoryDispatcher("confirmations"));

var configuration = new AtomicProcessingPipelineConfiguration(root)
	.PullMessagesFrom(pump => pump.InMemoryQueue("orders"))
	.DetectTypesInAssembly(typeof(OrderPlaced).Assembly)
	.HandleMessagesWith<OrderPlacedHandler>()
	.AuditWith(new PrintingAuditPolicy())
	.RecoverFromFailuresWith(new RetryOnceRecoveryPolicy());

var logger = loggerFactory.CreateLogger("Example");
var pipeline = new AtomicProcessingPipeline("orders", configuration);
await pipeline.Initialize();
await pipeline.Start(logger, CancellationToken.None);
// Stopping before this could cancel receiving while orders, or their retries, are still waiting.
await orders.WhenEmpty();
await pipeline.Stop(logger);

// TryReceive settles each message it takes, so the loop ends once the confirmations queue is
// drained.
while (InMemoryQueue.Named("confirmations").TryReceive(out var confirmation))
{
	Console.WriteLine($"confirmation: {confirmation.Headers["MessageHandler.Type"]} {Encoding.UTF8.GetString(confirmation.Body.Span)}");
}
foreach (var deadLetter in orders.DeadLetters)
{
	// An order that failed twice under RetryOnceRecoveryPolicy shows 2 deliveries.
	Console.WriteLine($"dead letter: {deadLetter.Headers["MessageHandler.Type"]} {Encoding.UTF8.GetString(deadLetter.Body.Span)} after {deadLetter.DeliveryCount} deliveries");
}
