// The start: loads the game's scene, then each line of standard input is a player's action (README), until
// `quit` or the end of input; after each it prints what changed on screen.
using System;

Scene.Load();
Player player = new Player();
Console.Write(player.Launch());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (Console.IsInputRedirected)
    {
        Console.WriteLine("> " + line);
    }
    try
    {
        Console.Write(player.Do(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
player.Do("quit");
