// The start: does the Unity player's part (see README). For now it only loads the game assembly.
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("host: game assembly " + System.Reflection.Assembly.Load("Game").GetName().Name);
        return 0;
    }
}
