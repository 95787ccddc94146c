/// <summary>
/// Holds the build's version string and commit identifier as fixed constants.
/// </summary>
public static class CurrentBundleVersion
{

  public static readonly string version = "1.9.4";
  public static readonly string commit = "e12518760c06175639b1c0bced86a6363f67bc0e";

}
