namespace MessageHandler.Runtime
{
	using System;
	using System.Threading.Tasks;

	/// <summary>
	/// A section that hands the next section the context it received.
	/// </summary>
	public abstract class PipelineSection<T> : IPipelineSection<T, T>
	{
		public abstract Task Invoke(T context, Func<Task> next);

		Task IPipelineSection<T, T>.Invoke(T context, Func<T, Task> next)
		{
			return Invoke(context, () => next(context));
		}
	}
}
