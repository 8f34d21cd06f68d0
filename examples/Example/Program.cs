using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds the example scene from the art named on the command line (`name` a sprite, `name:seconds`
    /// a video clip), then runs the commands read from standard input, one a line.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var scene = new ExampleScene(args);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                scene.Run(line);
            }
        }
    }
}
