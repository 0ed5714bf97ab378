// The phone's host: starts the app (MauiProgram) on the phone's stand-in (stubs/Device), with the
// phone's storage in the folder given (a new one by default), and stands in for its touch screen:
// each line read is a touch or a phone event (README: tap, type, press, tab, back, sleep, resume,
// offline, online, push, wait, quit); once the app has settled after it, what the screen shows is
// printed.
//     dotnet run --project host/BadgerNotes.Host [phone folder]
using BadgerNotes;
using BadgerNotes.Device;

var folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "badgernotes-phone-" + Guid.NewGuid().ToString("N")[..8]);
Phone.Install(folder);
Console.WriteLine($"phone folder: {Phone.AppDataFolder}");
var app = await AndroidHead.StartAsync(MauiProgram.CreateMauiApp, pages => Console.WriteLine("> " + pages));
Console.Write(app.Screen);
while (Console.ReadLine() is { } line)
{
    if (line.Trim() is "" or "quit")
    {
        if (line.Trim() == "quit")
            break;
        continue;
    }
    Console.WriteLine("$ " + line);
    try
    {
        if (await app.RunAsync(line) is { } note)
            Console.WriteLine("phone: " + note);
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + e.Message);
    }
    Console.Write(app.Screen);
}
