// Stand-in for the Unity engine's core statics and attributes: Time, Debug, Application, Mathf,
// LogType and the attributes the scripts and UniTask use (plain attributes here).
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    /// <summary>Prints to standard output, with the context object's name.</summary>
    public static class Debug
    {
        public static void Log(object message, Object context = null) => Write(LogType.Log, message, context);
        public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message, context);
        public static void LogError(object message, Object context = null) => Write(LogType.Error, message, context);
        public static void LogAssertion(object message, Object context = null) => Write(LogType.Assert, message, context);
        public static void LogException(Exception exception, Object context = null) => Write(LogType.Exception, exception, context);

        private static void Write(LogType type, object message, Object context)
        {
            Console.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + message + (context is null ? "" : " (" + context.name + ")"));
        }
    }

    public static class Application
    {
        public static string dataPath => AppContext.BaseDirectory;
    }

    public static class Mathf
    {
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) => this.loadType = loadType;
        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class DisallowMultipleComponent : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
