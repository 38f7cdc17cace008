using System;

namespace Start {
	// The start program: builds the first scene and reads typed commands from standard input, one a line.
	public static class Program {
		public static int Main(string[] args) {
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
