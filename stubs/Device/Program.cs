// Stands in for the phone in a terminal: starts the app, prints its screen and takes the user's
// commands from standard input, one a line, printing the screen after each.
//   dotnet run --project stubs/Device [--tablet] [--landscape|--portrait] [--host m.demo-server.example=127.0.0.1:5000]
//       [--data <dir>] [--gps lat,lng] [--package <installed app>] [--notification "<title> | <body>"]
using System;
using System.Globalization;
using System.Linq;

namespace DeviceStandIn
{
    internal static class Program
    {
        private const string Help =
            "commands: tap <text> | type <field> <text> | swipe <row text> left|right | back | menu | pull |\n" +
            "          longtap <lat> <lng> | sms <text> (\\n = new line) | push <title> | <body> | wait <text> | screen | quit";

        public static int Main(string[] args)
        {
            PhoneOptions options;
            try
            {
                options = ParseArgs(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: Device [--tablet] [--landscape|--portrait] [--host host=127.0.0.1:port]... [--data dir] [--gps lat,lng] [--package name]... [--notification \"title | body\"]");
                return 2;
            }

            Phone phone;
            try
            {
                phone = Phone.Start(options);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The app did not start: " + e);
                return 1;
            }
            Console.WriteLine(phone.Screen());
            Console.WriteLine(Help);

            var echo = Console.IsInputRedirected;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (echo)
                    Console.WriteLine("> " + line);
                var space = line.IndexOf(' ');
                var command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                if (command == "quit" || command == "exit")
                    break;
                try
                {
                    if (!Run(phone, command, rest))
                    {
                        Console.WriteLine(Help);
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message);
                }
                Console.WriteLine(phone.Screen());
            }
            // Background work of the app (its server connection) does not keep the phone on.
            Environment.Exit(0);
            return 0;
        }

        private static bool Run(Phone phone, string command, string rest)
        {
            switch (command)
            {
                case "tap":
                    phone.Tap(rest);
                    return true;
                case "type":
                {
                    if (rest.StartsWith("\""))
                    {
                        // type "<field with spaces>" <text>
                        var close = rest.IndexOf('"', 1);
                        if (close > 0)
                        {
                            phone.Type(rest.Substring(1, close - 1), rest.Substring(close + 1).Trim());
                            return true;
                        }
                    }
                    // type Server address http://... : the longest leading words that name a field on the screen.
                    var words = rest.Split(' ');
                    for (int count = words.Length - 1; count > 1; count--)
                    {
                        var field = string.Join(" ", words.Take(count));
                        if (phone.HasField(field))
                        {
                            phone.Type(field, string.Join(" ", words.Skip(count)));
                            return true;
                        }
                    }
                    phone.Type(words[0], string.Join(" ", words.Skip(1)));
                    return true;
                }
                case "swipe":
                {
                    var words = rest.Split(' ');
                    var direction = words.Last().ToLowerInvariant();
                    if (words.Length < 2 || (direction != "left" && direction != "right"))
                        throw new ArgumentException("swipe <row text> left|right");
                    phone.Swipe(string.Join(" ", words.Take(words.Length - 1)), direction == "left");
                    return true;
                }
                case "back":
                    phone.Back();
                    return true;
                case "menu":
                    phone.Menu();
                    return true;
                case "pull":
                    phone.Pull();
                    return true;
                case "longtap":
                {
                    var words = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length != 2)
                        throw new ArgumentException("longtap <lat> <lng>");
                    phone.LongTap(double.Parse(words[0], CultureInfo.InvariantCulture), double.Parse(words[1], CultureInfo.InvariantCulture));
                    return true;
                }
                case "sms":
                    phone.Sms(rest.Replace("\\n", "\n"));
                    return true;
                case "push":
                {
                    var bar = rest.IndexOf('|');
                    if (bar < 0)
                        throw new ArgumentException("push <title> | <body>");
                    phone.Push(rest.Substring(0, bar).Trim(), rest.Substring(bar + 1).Trim());
                    return true;
                }
                case "wait":
                    if (!phone.WaitFor(rest, TimeSpan.FromSeconds(30)))
                        Console.WriteLine("! '" + rest + "' did not appear within 30 s");
                    return true;
                case "screen":
                    return true;
                default:
                    return false;
            }
        }

        private static PhoneOptions ParseArgs(string[] args)
        {
            var options = new PhoneOptions();
            for (int i = 0; i < args.Length; i++)
            {
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--tablet":
                        options.Tablet = true;
                        break;
                    case "--landscape":
                        options.Landscape = true;
                        break;
                    case "--portrait":
                        options.Landscape = false;
                        break;
                    case "--host":
                    {
                        var map = Value().Split('=');
                        if (map.Length != 2)
                            throw new ArgumentException("--host host=target");
                        options.MapHost(map[0].Trim(), map[1].Trim());
                        break;
                    }
                    case "--data":
                        // The app's own folder (as /data/data/<package>): its files/ is the data folder, the push token and sdcard sit beside it.
                        options.DataDir = System.IO.Path.Combine(Value(), "files");
                        break;
                    case "--gps":
                    {
                        var fix = Value().Split(',');
                        options.Latitude = double.Parse(fix[0], CultureInfo.InvariantCulture);
                        options.Longitude = double.Parse(fix[1], CultureInfo.InvariantCulture);
                        break;
                    }
                    case "--package":
                        options.InstalledPackages.Add(Value());
                        break;
                    case "--notification":
                    {
                        var push = Value();
                        var bar = push.IndexOf('|');
                        options.NotificationTitle = bar < 0 ? push : push.Substring(0, bar).Trim();
                        options.NotificationBody = bar < 0 ? "" : push.Substring(bar + 1).Trim();
                        break;
                    }
                    default:
                        throw new ArgumentException("Unknown option " + args[i]);
                }
            }
            // The README's server: the DEMO button dials this machine unless told otherwise.
            if (!options.Hosts.ContainsKey(PhoneOptions.DemoHost))
                options.MapDemo("127.0.0.1:5000");
            return options;
        }
    }
}
