// The start's command line: parses the options and runs GameHost.
using System;
using System.Globalization;
using System.IO;

namespace GameHostApp
{
	public static class Program
	{
		const string Usage = "usage: Host --server URL [--state NAME] [--input FILE] [--frames N] [--data DIR] [--resources DIR] [--player NAME] [--pvp-port N] [--quiet]";

		public static int Main(string[] args)
		{
			GameHostOptions options = new GameHostOptions();
			string input = null;
			// The default frame limit when --frames is not given; it bounds both the script run
			// and the stepping loop below.
			int frames = 3600;
			bool quiet = false;
			int pvpPort = 0;
			for (int i = 0; i < args.Length; i++)
			{
				string a = args[i];
				// The next argument, or null at the end of the list; each option that takes a
				// value skips over it with i++.
				string v = i + 1 < args.Length ? args[i + 1] : null;
				switch (a)
				{
				case "--server": options.ServerUrl = v; i++; break;
				case "--state": options.StartState = v; i++; break;
				case "--input": input = v; i++; break;
				case "--frames":
					// A missing or non-integer count ends with the usage text and exit code 2.
					if (v == null || !int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out frames))
					{
						Console.Error.WriteLine(Usage);
						return 2;
					}
					i++;
					break;
				case "--data": options.DataDir = v; i++; break;
				case "--resources": options.ResourcesDir = v; i++; break;
				case "--player": options.Player = v; i++; break;
				// If the port does not parse, TryParse leaves pvpPort at 0, so the listen port is
				// not changed.
				case "--pvp-port": int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out pvpPort); i++; break;
				case "--quiet": quiet = true; break;
				case "-h":
				case "--help":
					Console.WriteLine(Usage);
					return 0;
				default:
					Console.Error.WriteLine("unknown option " + a);
					Console.Error.WriteLine(Usage);
					return 2;
				}
				// Any value option given as the last argument (for example "--player" alone) ends
				// with usage and exit code 2.
				if (a != "--quiet" && v == null)
				{
					Console.Error.WriteLine(Usage);
					return 2;
				}
			}
			if (string.IsNullOrEmpty(options.ServerUrl) || Array.IndexOf(args, "--server") < 0)
			{
				Console.Error.WriteLine(Usage);
				return 2;
			}
			options.Output = line =>
			{
				// With --quiet, lines that start with "[" are dropped and all other lines are
				// still printed.
				if (!quiet || !line.StartsWith("["))
				{
					Console.WriteLine(line);
				}
			};

			GameHost host = new GameHost();
			try
			{
				host.Start(options);
				if (pvpPort > 0)
				{
					// the loopback port the two players match on (the game's default is 25000)
					PVPNetworkManager.ListenPort = pvpPort;
				}
				if (input != null)
				{
					// The script runs with the same frame limit, and the loop below then steps any
					// frames that remain.
					host.RunScript(File.ReadAllLines(input), frames);
				}
				while (host.Frame < frames && !host.QuitRequested)
				{
					host.Step(1);
				}
				Console.WriteLine(host.QuitRequested ? "host: Application.Quit at frame " + host.Frame : "host: stopped after " + host.Frame + " frames");
				host.PrintScreenTexts();
			}
			finally
			{
				// Stop runs even when Start or the script throws, and the exception then leaves
				// Main without returning 0.
				host.Stop();
			}
			return 0;
		}
	}
}
