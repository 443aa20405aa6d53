// Stand-ins for the AO image effects that AORenderElement finds by name. Nothing is drawn, so
// AmbientOcclusion's pass finds no occluder: its debug output is plain white (no occlusion).
using System;
using UnityEngine;

public class AmbientOcclusion : MonoBehaviour
{
    [Serializable]
    public class Settings
    {
        public bool debug;
    }

    public Settings settings = new Settings();

    void ExecuteAOPass(RenderTexture source, RenderTexture destination)
    {
        if (settings.debug) destination.Fill(Color.white);
        else Graphics.Blit(source, destination);
    }
}

public class ScreenSpaceAmbientObscurance : MonoBehaviour { }

public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
