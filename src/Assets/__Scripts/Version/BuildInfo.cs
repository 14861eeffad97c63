/// <summary>
/// Holds compile-time constant strings recording when and by whom the build was made.
/// </summary>
public class BuildInfo {
    public const string BUILD_DATE = "02/02/2017 5:29:44 PM";
    public const string BUILD_USER = "evtazo";
}
