// Stand-in for the Unity engine (UnityEngine): there is no scene view, so each line is printed with its colour.
using System;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
            Console.WriteLine($"Gizmos.DrawLine {from} {to} {color}");
        }
    }
}
