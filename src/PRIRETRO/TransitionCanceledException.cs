/*
 * Cancellation exception for background transitions that can carry the handler being shown and the
 * covering handler; either may be null.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace PRIRETRO
{
    public class TransitionCanceledException : OperationCanceledException
    {
        [CanBeNull] public TypeBackgroundHandlerBaseMono handler;
        [CanBeNull] public TypeBackgroundHandlerBaseMono cover;

        public TransitionCanceledException()
        {
        }
    }
}
