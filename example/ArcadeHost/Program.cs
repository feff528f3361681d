// Starts the arcade plugin as the host game would and runs the commands read from standard input.
using System;
using System.IO;

var host = new ArcadeHost.Host(Console.Out);
host.Start(Directory.GetCurrentDirectory());
string line;
while ((line = Console.ReadLine()) != null && host.Execute(line)) { }
host.Stop();
return 0;
