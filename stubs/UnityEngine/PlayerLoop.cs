// Stand-in for the Unity engine's player loop (UnityEngine.LowLevel.PlayerLoop, PlayerLoopSystem and
// the phase types of UnityEngine.PlayerLoop); Engine runs the loop that SetPlayerLoop keeps.
using System;

namespace UnityEngine.LowLevel
{
    public struct PlayerLoopSystem
    {
        public delegate void UpdateFunction();

        public Type type;
        public PlayerLoopSystem[] subSystemList;
        public UpdateFunction updateDelegate;
    }

    public static class PlayerLoop
    {
        public static PlayerLoopSystem GetCurrentPlayerLoop() => Engine.Loop;
        public static void SetPlayerLoop(PlayerLoopSystem loop) => Engine.Loop = loop;
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct TimeUpdate { }
    public struct Initialization { }
    public struct EarlyUpdate { }
    public struct FixedUpdate { }
    public struct PreUpdate { }
    public struct PreLateUpdate { }
    public struct PostLateUpdate { }

    public struct Update
    {
        public struct ScriptRunBehaviourUpdate { }
        public struct ScriptRunDelayedTasks { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
