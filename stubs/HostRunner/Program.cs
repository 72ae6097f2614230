// The host runner: starts the app on the Android stand-in as a phone would and plays the user, one command a line
// (from standard input, or from the file given as argument). The README lists the commands.
using System;
using System.Globalization;
using System.IO;
using Android.StandIn;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace HostRunner
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            Recorder.Recorded += line => Console.WriteLine("  " + line);
            Host.Start(typeof(BusesDue.Droid.Bootstrap).Assembly);
            Console.Write("> ");
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (args.Length > 0)
                    Console.WriteLine(line);
                var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0)
                {
                    try
                    {
                        Execute(parts);
                    }
                    catch (Exception e) when (e is HostException || e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
                    {
                        Console.WriteLine("! " + e.Message);
                    }
                }
                if (Host.ResumedActivity == null)
                {
                    Console.WriteLine("(the app has closed)");
                    return 0;
                }
                Console.Write("> ");
            }
            return 0;
        }

        private static void Execute(string[] c)
        {
            string Arg(int i) => c.Length > i ? c[i] : throw new FormatException("missing argument");
            switch (c[0])
            {
                case "screen": Console.WriteLine(Host.Screen()); break;
                case "tap": Host.Tap(Arg(1)); break;
                case "type": Host.Type(Arg(1), c.Length > 2 ? c[2] : ""); break;
                case "item": Host.Item(Arg(1), int.Parse(Arg(2))); break;
                case "longtap": Host.Item(Arg(1), int.Parse(Arg(2)), true); break;
                case "nav": Host.Nav(Arg(1)); break;
                case "menu": Host.Menu(Arg(1)); break;
                case "back": Host.Back(); break;
                case "tab": Host.Tab(int.Parse(Arg(1))); break;
                case "swipe": Host.Swipe(Arg(1)); break;
                case "button": Host.Button(Arg(1)); break;
                case "time":
                    var hm = Arg(1).Split(':');
                    Host.Time(int.Parse(hm[0]), int.Parse(hm[1]));
                    break;
                case "pref": Host.Pref(Arg(1), c.Length > 2 ? c[2] : ""); break;
                case "prefclick": Host.PrefClick(Arg(1)); break;
                case "consent":
                    if (!Consent.Answer(Arg(1) == "yes"))
                        Console.WriteLine("! no consent form is showing");
                    Host.Idle();
                    break;
                case "location":
                    var ll = Arg(1).Split(',');
                    DeviceState.GpsOn = Arg(1) != "off";
                    GeolocatorImplementation.DevicePosition = Arg(1) == "off" ? null
                        : new Position(double.Parse(ll[0], CultureInfo.InvariantCulture), double.Parse(ll[1], CultureInfo.InvariantCulture));
                    break;
                case "network": DeviceState.NetworkOn = Arg(1) == "on"; break;
                case "permission":
                    DeviceState.LocationPermissionGranted = GeolocatorImplementation.PermissionGranted = Arg(1) == "on";
                    break;
                case "marker": MapHost.TapMarker(int.Parse(Arg(1))); Host.Idle(); break;
                case "wait":
                    System.Threading.Thread.Sleep(int.Parse(Arg(1)));
                    Host.Idle();
                    break;
                default: Console.WriteLine("! unknown command " + c[0]); break;
            }
        }
    }
}
