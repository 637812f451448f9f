// The start: registers the scenes, loads MenuScene and runs the commands read from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        EngineHost.LoadScene("MenuScene");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Commands.Run(line);
            if (line.Trim() == "quit")
            {
                break;
            }
        }
    }
}
