// Stand-in for the SteamVR plug-in and the headset with its two controllers (a device): the
// host sets what each controller's buttons, touchpad and trigger report.
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum EVRButtonId
    {
        k_EButton_ApplicationMenu = 1,
        k_EButton_Grip = 2,
        k_EButton_Axis0 = 32,
        k_EButton_Axis1 = 33
    }
}

public class SteamVR
{
    public static bool enabled;
}

public class SteamVR_Camera : MonoBehaviour { }

public class SteamVR_TrackedObject : MonoBehaviour
{
    public enum EIndex { None = -1, Hmd = 0, Device1, Device2 }

    public EIndex index = EIndex.None;
}

public class SteamVR_Controller
{
    public class ButtonMask
    {
        public const ulong Grip = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_Grip;
        public const ulong Touchpad = 1ul << (int)Valve.VR.EVRButtonId.k_EButton_Axis0;
    }

    public class Device
    {
        readonly Dictionary<Valve.VR.EVRButtonId, Vector2> m_axes = new Dictionary<Valve.VR.EVRButtonId, Vector2>();
        ulong m_pressed;
        ulong m_pressedDown;
        int m_downFrame;

        /// <summary>Host side: holds or releases a button; a newly held one is down for the next frame.</summary>
        public void SetPress(Valve.VR.EVRButtonId button, bool pressed)
        {
            ulong mask = 1ul << (int)button;
            if (pressed && (m_pressed & mask) == 0)
            {
                if (m_downFrame != EngineHost.frameCount + 1) m_pressedDown = 0;
                m_pressedDown |= mask;
                m_downFrame = EngineHost.frameCount + 1;
            }
            m_pressed = pressed ? m_pressed | mask : m_pressed & ~mask;
        }

        public void SetAxis(Valve.VR.EVRButtonId axis, Vector2 value) { m_axes[axis] = value; }

        public bool GetPress(ulong buttonMask) { return (m_pressed & buttonMask) != 0; }
        public bool GetPress(Valve.VR.EVRButtonId buttonId) { return GetPress(1ul << (int)buttonId); }
        public bool GetPressDown(ulong buttonMask) { return m_downFrame == EngineHost.frameCount && (m_pressedDown & buttonMask) != 0; }
        public Vector2 GetAxis(Valve.VR.EVRButtonId buttonId) { Vector2 v; return m_axes.TryGetValue(buttonId, out v) ? v : new Vector2(0, 0); }
    }

    static readonly Dictionary<int, Device> s_devices = new Dictionary<int, Device>();

    public static Device Input(int deviceIndex)
    {
        Device device;
        // Any index gets a device, made on first ask with no button held and every axis at zero;
        // SteamVR's own Input indexes a fixed array of tracked devices, so an index past its end
        // throws there.
        if (!s_devices.TryGetValue(deviceIndex, out device)) s_devices[deviceIndex] = device = new Device();
        return device;
    }

    /// <summary>Host side: forgets every controller's state.</summary>
    public static void Reset() { s_devices.Clear(); }
}
