/// <summary>
/// Holds version constants for the Fody weaver and its Costura add-in.
/// </summary>
class ProcessedByFody
{
    internal const string FodyVersion = "4.0.2.0";
    internal const string Costura = "3.3.3.0";
}
