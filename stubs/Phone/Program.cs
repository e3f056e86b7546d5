// Stand-in phone's command line: `dotnet run --project stubs/Phone [-- --tablet] [--data DIR]`, commands on standard input.
using System;
using System.Linq;

namespace StandInPhone
{
    static class Program
    {
        const string Help = "commands: tap TEXT | type FIELD TEXT (quote a FIELD with spaces; \\n in TEXT is a line break) | menu | back | rotate portrait|landscape"
            + " | camera allow|deny | scan FILE.png | ok | cancel | pull | quit";

        static void Main(string[] args)
        {
            var data = Array.IndexOf(args, "--data") is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;
            var phone = new Phone();
            phone.Start(args.Contains("--tablet"), data);
            Console.WriteLine(phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                Console.WriteLine($"> {line}");
                var (command, rest) = line.IndexOf(' ') is var space and > 0 ? (line[..space], line[(space + 1)..].Trim()) : (line, "");
                try
                {
                    switch (command)
                    {
                        case "quit": return;
                        case "tap": phone.Tap(rest); break;
                        case "type":
                            var quoted = rest.StartsWith('"') ? rest.IndexOf('"', 1) : -1;
                            var end = quoted > 0 ? quoted + 1 : rest.IndexOf(' ') is var s and > 0 ? s : rest.Length;
                            phone.Type(rest[..end].Trim('"'), rest[end..].Trim().Replace("\\n", "\n"));
                            break;
                        case "menu": phone.Menu(); break;
                        case "back": phone.Back(); break;
                        case "rotate": phone.Rotate(rest == "landscape"); break;
                        case "camera": phone.Camera(rest == "allow"); break;
                        case "scan": phone.Scan(rest); break;
                        case "ok": phone.Ok(); break;
                        case "cancel": phone.Cancel(); break;
                        case "pull": phone.Pull(); break;
                        default: Console.WriteLine(Help); continue;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"! {e.Message}");
                }
                Console.WriteLine(phone.Screen());
            }
        }
    }
}
