// The console program that plays the Unity player's part: one command a line from standard input.
using System;
using System.IO;

public static class Program
{
    public static void Main()
    {
        TextWriter output = Console.Out;
        Console.SetOut(TextWriter.Null);
        Console.SetError(TextWriter.Null);
        GameHost.Start();
        output.WriteLine(GameHost.Show());
        output.WriteLine(GameHost.Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            output.WriteLine(GameHost.Run(line));
            output.Flush();
        }
        // Unity writes the saved values when the player quits.
        UnityEngine.PlayerPrefs.Save();
    }
}
