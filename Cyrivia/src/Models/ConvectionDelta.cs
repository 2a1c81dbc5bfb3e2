/*
 * Fixed bounds, 1 and 10, for the ConvectionDelta value.
 */
namespace Cyrivia.Models
{
	public static class ConvectionDelta
	{
		public static readonly int Min = 1;
		public static readonly int Max = 10;
	}
}
