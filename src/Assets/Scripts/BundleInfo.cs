/// <summary>
/// Holds two empty protected static methods that do nothing when called.
/// </summary>
public class BundleInfo {
	
	protected static void GetVersionInfo() {}
	
	protected static void GetIdentifier() {}
}
