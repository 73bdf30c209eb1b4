/// <summary>
/// Internal class holding two constant strings, named for Fody and its PropertyChanged add-in.
/// </summary>
internal class ZalbezoCommonWPF_ProcessedByFody
{
    internal const string FodyVersion = "6.6.4.0";
    internal const string PropertyChanged = "3.4.0.0";
}
