namespace MessageHandler.Runtime
{
	using System;

	/// <summary>
	/// Names the section type that the pipeline resolves from its container.
	/// </summary>
	public class PipelineSectionSettings
	{
		public PipelineSectionSettings(Type type)
		{
			Type = type;
		}

		public Type Type { get; }
	}
}
