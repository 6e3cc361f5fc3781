// Stand-in for Standard Assets' CrossPlatformInput: virtual axes and buttons that on-screen
// controls set and the game reads.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, float> _axes = new();
        // A held button and the frame it went down on.
        private static readonly Dictionary<string, int> _buttons = new();

        public static float GetAxis(string name) => _axes.GetValueOrDefault(name);
        public static bool GetButton(string name) => _buttons.ContainsKey(name);
        public static bool GetButtonDown(string name) => _buttons.TryGetValue(name, out int frame) && frame == Time.frameCount;
        public static void SetAxis(string name, float value) => _axes[name] = value;
        public static void SetButtonDown(string name) => _buttons.TryAdd(name, Time.frameCount);
        public static void SetButtonUp(string name) => _buttons.Remove(name);
    }
}
