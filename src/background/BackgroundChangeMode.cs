/*
 * Smart enum of background change modes: REPLACE 0, ENQUEUE 1 and REMOVE 10, each an instance of
 * its own subclass. An implicit conversion from string lets a text command name a mode.
 */
using Ardalis.SmartEnum;
using JetBrains.Annotations;

namespace Background
{
    public abstract class BackgroundChangeMode : SmartEnum<BackgroundChangeMode>
    {
        protected BackgroundChangeMode(string name, int value) : base(name, value)
        {
        }

        public static readonly BackgroundChangeMode REPLACE = new REPLACE(nameof(REPLACE), 0);
        public static readonly BackgroundChangeMode ENQUEUE = new ENQUEUE(nameof(ENQUEUE), 1);
        public static readonly BackgroundChangeMode REMOVE = new REMOVE(nameof(REMOVE), 10);

        [CanBeNull]
        public static implicit operator BackgroundChangeMode(string name)
        {
            // Upper-casing first makes names match regardless of case: "enqueue" becomes ENQUEUE.
            name = name?.ToUpperInvariant();
            if (TryFromName(name, out var instance))
            {
                return instance;
            }

            // Fallback names: "fail" or "failed" map to REMOVE, and any other unknown name gives
            // null, which callers must check for.
            switch (name)
            {
                case nameof(REPLACE):
                    return REPLACE;
                case nameof(ENQUEUE):
                    return ENQUEUE;
                case "FAIL":
                case "FAILED":
                    return REMOVE;
                default:
                    return null;
            }
        }
    }

    public class REPLACE : BackgroundChangeMode
    {
        public REPLACE(string name, int value) : base(name, value)
        {
        }
    }

    public class ENQUEUE : BackgroundChangeMode
    {
        public ENQUEUE(string name, int value) : base(name, value)
        {
        }
    }

    public class REMOVE : BackgroundChangeMode
    {
        public REMOVE(string name, int value) : base(name, value)
        {
        }
    }
}
