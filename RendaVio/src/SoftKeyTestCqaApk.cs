/*
 * Runs the inherited key test with the code set named "SoftKeyCodes" instead of the base one.
 */
namespace RendaVio
{
	public class SoftKeyTestCqaApk : KeyTestCqaApk
	{
		protected override string CodeSet => "SoftKeyCodes";
	}
}
