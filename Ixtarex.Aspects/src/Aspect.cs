namespace Ixtarex.Aspects
{
	/// <summary>
	/// Base type for all aspects.
	/// </summary>
	public class Aspect
	{
		/// <summary>
		/// Invokes the intercept.
		/// </summary>
		/// <param name="context">The context.</param>
		public static void InvokeIntercept(MethodContext context)
		{
		}

		/// <summary>
		/// Invokes the intercept.
		/// </summary>
		public static void InvokeIntercept()
		{
		}
	}
}
