using System;

namespace Start {
	// The start program: builds the first scene and reads typed commands from standard input, one a line.
	public static class Program {
		public static int Main(string[] args) {
			// A start argument is the link the game was opened with (a friend invite).
			if (args.Length > 0) Environment.SetEnvironmentVariable("GAME_DEEP_LINK", args[0]);
			Boot.Begin();
			string line;
			while ((line = Console.ReadLine()) != null) {
				string output;
				try {
					output = Commands.Run(line);
				} catch (Exception e) {
					output = "error: " + e.Message;
				}
				if (output.Length > 0) Console.Write(output.EndsWith("\n") ? output : output + "\n");
				if (line.Trim() == "quit") break;
			}
			return 0;
		}
	}
}
