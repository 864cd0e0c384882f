/*
 * Tests MessageTypeRegistry lookups by name and the UntilCanceled extension on CancellationToken.
 * The nested classes exist only as types to register and find.
 */
namespace MessageHandler.Runtime.AtomicProcessing.Tests
{
	using Xunit;

	public class TypeRegistryTests
	{
		[Fact]
		public void FindTriesFullNameThenSimpleNameThenAssemblyBySimpleNameThenBySubstring()
		{
			var registry = new MessageTypeRegistry();
			registry.RegisterType(typeof(Shipment.Parcel));
			registry.RegisterAssembly(typeof(Parcel).Assembly);

			// Shipment.Parcel is registered alone and wins "Parcel" over TypeRegistryTests.Parcel
			// from the assembly. Crate is found in the assembly by simple name.
			Assert.Equal(typeof(Shipment.Parcel), registry.Find(typeof(Shipment.Parcel).FullName));
			Assert.Equal(typeof(Shipment.Parcel), registry.Find("Parcel"));
			Assert.Equal(typeof(Crate), registry.Find("Crate"));
			// Matches CrateLabel only as a substring of its full name,
			// "...TypeRegistryTests+CrateLabel".
			Assert.Equal(typeof(CrateLabel), registry.Find("TypeRegistryTests+CrateLa"));
			Assert.Null(registry.Find("NoSuchTypeAnywhere"));
		}

		[Fact]
		public void FindPrefersAnExactNameInAnyAssemblyToASubstring()
		{
			var library = typeof(MessageTypeRegistry).Assembly;
			// Registers both assemblies in each order. The full name of Pump is also a substring
			// of PumpLog's, so only an exact-name match that takes precedence gives Pump every
			// time.
			foreach (var assemblies in new[] { new[] { library, typeof(Pump).Assembly }, new[] { typeof(Pump).Assembly, library } })
			{
				var registry = new MessageTypeRegistry();
				foreach (var assembly in assemblies)
				{
					registry.RegisterAssembly(assembly);
				}

				Assert.Equal(typeof(Pump), registry.Find(typeof(Pump).FullName));
				Assert.Equal(typeof(Pump), registry.Find("Pump"));
			}
		}

		[Fact]
		public async Task UntilCanceledCompletesWhenTheTokenIsCanceled()
		{
			using var cts = new CancellationTokenSource();
			// The task stays incomplete until the token is canceled.
			var until = cts.Token.UntilCanceled();
			Assert.False(until.IsCompleted);

			cts.Cancel();

			await until;
		}

		public class Parcel
		{
		}

		public class PumpLog
		{
		}

		public class Pump
		{
		}

		public class Crate
		{
		}

		public class CrateLabel
		{
		}

		public class Shipment
		{
			public class Parcel
			{
			}
		}
	}
}
