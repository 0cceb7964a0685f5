// The launcher: plays the person holding the device. It points the app at a server, starts the
// MainLauncher activity (or a deep link) on the Android stand-in, then reads one command a line
// and prints the screen after each.
using Android.Content;
using Newtonsoft.Json;
using StandIn;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <server-url> [deep-link]");
    return 2;
}
// The app appends paths such as "wservice/maininit.ashx" straight onto this address, so it must
// end in a slash.
string serverUrl = args[0].EndsWith("/") ? args[0] : args[0] + "/";
string dataDir = Environment.GetEnvironmentVariable("NORRARIO_DEVICE_DATA") ?? Path.Combine(Path.GetTempPath(), "norrario-device");

Device.Boot(typeof(brasaren.mainactivity).Assembly, dataDir);
brasaren.globalvar.mainsiteaddress = serverUrl;
// Storing this as the only saved address, with settodefault set, makes the app's address check
// start from this server instead of its built-in list.
var address = new brasaren.tblwebsiteaddress { mainaddress = serverUrl, starttime = DateTime.Now, endtime = DateTime.Now.AddYears(1), settodefault = true };
Device.AppContext.GetSharedPreferences("Norrario", FileCreationMode.Private).Edit()
    .PutString("extraaddress", JsonConvert.SerializeObject(new[] { address })).Commit();

// a person takes about a second over each step: the device's time goes on meanwhile
void Step(Action action)
{
    // The wait runs only if the action succeeded, but the screen is printed either way.
    try { action(); Device.Wait(1000); }
    catch (Exception e) { Console.WriteLine("! " + e.Message); }
    Console.Write(Device.Screen());
}

Step(() => { if (args.Length > 1) Device.Open(args[1]); else Device.Launch(); });
Console.WriteLine("commands: click <view> | type <view> <text> | check <view> | dialog positive|negative|neutral | back | open <uri> | say <text> | offline | online | wait <ms> | show | quit");

string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line == "") continue;
    string command = line.Split(' ')[0], rest = line.Substring(command.Length).Trim();
    // quit exits before the echo, so it is never printed.
    if (command == "quit") break;
    Console.WriteLine("> " + line);
    Step(() =>
    {
        switch (command)
        {
            case "click": Device.Click(rest); break;
            case "type":
                int space = rest.IndexOf(' ');
                // With no space after the view name, the text typed is empty.
                Device.Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? "" : rest.Substring(space + 1));
                break;
            case "check": Device.Check(rest); break;
            case "dialog": Device.PressDialog(rest); break;
            case "back": Device.Back(); break;
            case "open": Device.Open(rest); break;
            case "say": Device.Say(rest); break;
            case "offline": Device.Online = false; break;
            case "online": Device.Online = true; break;
            // A malformed number throws here, and Step prints the message after "! ".
            case "wait": Device.Wait(long.Parse(rest)); break;
            case "show": Device.Run(); break;
            default: throw new InvalidOperationException("unknown command " + command);
        }
    });
}
return 0;
