namespace Ixtarex.Aspects
{
	/// <summary>
	/// Default implementation of an Aspect MethodContext.
	/// </summary>
	public class MethodContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MethodContext"/> class.
		/// </summary>
		public MethodContext()
		{

		}
	}
}
