// Stand-in for the Unity engine's runtime services (Time, Screen, SystemInfo, Application and its
// scene loading, AsyncOperation, WaitForSeconds, Debug, GUI). Not Unity: the host sets the screen,
// the device id and the platform; Debug writes to the console; GUI draws nothing.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return 0.02f; } }
        public static float time { get { return PlayerLoop.frame * deltaTime; } }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier = Environment.MachineName;
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool runInBackground;
        public static string loadedLevelName = string.Empty;

        public static void LoadLevel(string name) { PlayerLoop.LoadLevel(name); }

        /// <summary>The level loads on the next frame, and the operation is done then.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            PlayerLoop.LoadAsync(name, op);
            return op;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class GUI
    {
        public static void Box(Rect position, string text) { }
    }
}
