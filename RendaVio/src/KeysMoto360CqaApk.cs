namespace RendaVio
{
    /// <summary>
    /// Runs the base key test with its default code set.
    /// </summary>
    public class KeysMoto360CqaApk : KeyTestCqaApk
    {
		// No additional coding beyond KeyTestCqaApk 
    }
}
