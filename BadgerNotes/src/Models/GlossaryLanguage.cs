namespace BadgerNotes.Models;

/// <summary>
/// A language the glossary is offered in, as the server lists it: its code and its name in that
/// language.
/// </summary>
public class GlossaryLanguage
{
    public string Code { get; set; }

    public string LocalizedName { get; set; }
}
