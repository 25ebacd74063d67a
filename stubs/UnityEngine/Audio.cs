// Stand-in for the engine's UnityEngine.Audio: the mixer keeps its exposed parameters; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        // Unset parameters read as 0 dB, the mixer's usual default.
        public bool GetFloat(string name, out float value)
        {
            if (!_values.TryGetValue(name, out value))
            {
                value = 0f;
            }
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
