// Stand-in for the Unity engine (UnityEngine): the host program sets the frame time.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; set; }
    }
}
