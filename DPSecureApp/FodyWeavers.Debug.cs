/// <summary>
/// Holds two build-tool version strings as constants; no code runs here.
/// </summary>
internal class DriveProBodyToolbox_ProcessedByFody
{
    internal const string FodyVersion = "6.7.0.0";
    internal const string MethodBoundaryAspect = "2.0.113";
}
