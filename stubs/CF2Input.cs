// A stand-in for Control Freak 2's on-screen touch controls: GetAxis returns the value last set in
// Axes for that axis (the example sets what a player holds), 0 before.
using System.Collections.Generic;

namespace ControlFreak2
{
    public static class CF2Input
    {
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static float GetAxis(string name) => Axes.TryGetValue(name, out var value) ? value : 0;
    }
}
