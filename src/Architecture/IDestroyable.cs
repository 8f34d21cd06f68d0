using System;

namespace Architecture
{
    /// <summary>
    /// Something destroyed by code or by the engine; DestroyInit runs when Destroy starts.
    /// </summary>
    public interface IDestroyable
    {
        Action DestroyInit { get; set; }
        Action FromUnityOnDestroyCallback { get; set; }

        void Destroy();
    }
}
