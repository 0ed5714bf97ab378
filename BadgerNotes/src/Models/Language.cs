namespace BadgerNotes.Models;

/// <summary>
/// A language the app or its leaflets can be shown in: its display name, short label, .NET culture
/// name and ISO 639-3 code.
/// </summary>
public class Language
{
    public Language(string name, string shortName, string cultureInfo, string iso_639_3_Code, bool supportedInBadgerNotes, bool supportedInLeaflets)
    {
        Name = name;
        ShortName = shortName;
        CultureInfo = cultureInfo;
        ISO_639_3_Code = iso_639_3_Code;
        SupportedInBadgerNotes = supportedInBadgerNotes;
        SupportedInLeaflets = supportedInLeaflets;
    }

    public string Name { get; }

    public string ShortName { get; }

    public string CultureInfo { get; }

    public string ISO_639_3_Code { get; }

    public bool SupportedInBadgerNotes { get; }

    public bool SupportedInLeaflets { get; }
}
