// Stand-in for UnityEngine.InputSystem's keyboard: Keyboard.current is null until the host attaches
// one; a pressed key reads wasPressedThisFrame for the one frame that follows.
namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        public static Keyboard current { get; private set; }

        public static Keyboard Attach() => current ??= new Keyboard();

        public KeyControl homeKey { get; } = new KeyControl();
        public KeyControl endKey { get; } = new KeyControl();
    }

    public class KeyControl
    {
        private int _pressedFrame = -1;

        public bool wasPressedThisFrame => Time.frameCount == _pressedFrame;

        public void Press() => _pressedFrame = Time.frameCount + 1;
    }
}
