// A stand-in for the Unity engine: the Input System's keyboard and mouse, whose controls the host
// sets before each frame.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        /// <summary>
        /// True only in the frame where the control goes from up to down.
        /// </summary>
        public bool wasPressedThisFrame { get; private set; }

        /// <summary>
        /// The host says before each frame whether the control is held.
        /// </summary>
        public void SetHeld(bool held)
        {
            wasPressedThisFrame = held && !isPressed;
            isPressed = held;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        public static Keyboard current { get; private set; }

        public ButtonControl spaceKey { get; } = new ButtonControl();
        public ButtonControl qKey { get; } = new ButtonControl();
        public ButtonControl wKey { get; } = new ButtonControl();
        public ButtonControl aKey { get; } = new ButtonControl();
        public ButtonControl sKey { get; } = new ButtonControl();
        public ButtonControl dKey { get; } = new ButtonControl();

        public void MakeCurrent() => current = this;
    }

    public class Mouse
    {
        public static Mouse current { get; private set; }

        public ButtonControl leftButton { get; } = new ButtonControl();

        public void MakeCurrent() => current = this;
    }
}
