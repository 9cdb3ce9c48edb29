/*
 * Runs the game from the console, where each typed line clicks one button.
 */
using System;
using System.Linq;

var host = args.Contains("FakeFactFiction") ? Host.BuildFakeFactFiction() : Host.Build();
host.Settle();
Console.WriteLine(host.Screen());
string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
    Console.WriteLine(host.Click(line) ?? host.Screen());
}
