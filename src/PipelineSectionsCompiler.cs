namespace MessageHandler.Runtime
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Threading.Tasks;

	/// <summary>
	/// Chains sections into one Func&lt;TIn, Task&gt; for the first section's context type.
	/// </summary>
	public class PipelineSectionsCompiler
	{
		static readonly MethodInfo LinkMethod = typeof(PipelineSectionsCompiler).GetMethod(nameof(Link), BindingFlags.NonPublic | BindingFlags.Static);
		static readonly MethodInfo CompleteMethod = typeof(PipelineSectionsCompiler).GetMethod(nameof(Complete), BindingFlags.NonPublic | BindingFlags.Static);

		/// <summary>
		/// Each section's next calls the following section; the last one's next completes.
		/// </summary>
		public Delegate CompileSections(IPipelineSection[] sections)
		{
			Delegate next = null;
			for (var i = sections.Length - 1; i >= 0; i--)
			{
				var contextTypes = sections[i].GetType().GetInterfaces()
					.First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IPipelineSection<,>))
					.GetGenericArguments();

				next ??= (Delegate)CompleteMethod.MakeGenericMethod(contextTypes[1]).Invoke(null, null);
				next = (Delegate)LinkMethod.MakeGenericMethod(contextTypes).Invoke(null, new object[] { sections[i], next });
			}
			return next;
		}

		static Func<TIn, Task> Link<TIn, TOut>(IPipelineSection<TIn, TOut> section, Func<TOut, Task> next)
		{
			return context => section.Invoke(context, next);
		}

		static Func<T, Task> Complete<T>()
		{
			return _ => Task.CompletedTask;
		}
	}
}
