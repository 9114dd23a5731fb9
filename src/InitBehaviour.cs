/*
 * Holds global rendering switches in a singleton component and passes each one to every shader.
 * Boolean switches become pairs of shader keywords kept opposite, so NAME_ON enabled means
 * NAME_OFF disabled, and float switches become global shader floats. Awake records the starting
 * fixed time step, caps the frame rate and warms up shaders, then Init puts every switch into a
 * known state. After that, callers change switches through the properties, which update both the
 * field and the shader state.
 */
using UnityEngine;

public class InitBehaviour : SingletonBehaviour<InitBehaviour>
{
    float intensity;
    float exposeFactor;
    float fixedDeltaTime;

    bool showMode = false;
    bool highlight = false;
    bool overexpose = false;

    public bool Overexpose
    {
        set
        {
            // Skips the keyword calls when the value is unchanged, which is why Init cannot use
            // this setter to force the starting state.
            if(overexpose != value)
            {
                overexpose = value;
                if (overexpose)
                {
                    Shader.EnableKeyword("OVEREXPOSE_ON");
                    Shader.DisableKeyword("OVEREXPOSE_OFF");
                }

                else
                {
                    Shader.DisableKeyword("OVEREXPOSE_ON");
                    Shader.EnableKeyword("OVEREXPOSE_OFF");
                }
            }
        }
        get { return overexpose; }
    }

    public float Intensity
    {
        set 
        {
            // The field starts at 0, so Init's assignment of 1.0 passes this check and reaches the
            // shader; assigning the current value again sends nothing.
            if(intensity != value)
            {
                intensity = value;
                Shader.SetGlobalFloat("_Intensity", intensity);
            }
        }
        get { return intensity; }
    }

    public float ExposeFactor
    {
        set 
        {
            if (exposeFactor != value)
            {
                exposeFactor = value;
                Shader.SetGlobalFloat("_Expose", exposeFactor);
            }
        }
        get { return exposeFactor; }
    }

    public bool Highlight
    {
        set
        {
            if(highlight != value)
            {
                highlight = value;
                if (value)
                {
                    Shader.EnableKeyword("HIGHLIGHT_ON");
                    Shader.DisableKeyword("HIGHLIGHT_OFF");
                }
                else
                {
                    Shader.DisableKeyword("HIGHLIGHT_ON");
                    Shader.EnableKeyword("HIGHLIGHT_OFF");
                }
            }
        }
        get { return highlight; }
    }

    public bool ShowMode
    {
        set
        {
            // This setter has no change check, unlike the other boolean setters, so every
            // assignment rewrites both keywords.
            showMode = value;
            if(value)
            {
                Shader.EnableKeyword("SHOWMODE_ON");
                Shader.DisableKeyword("SHOWMODE_OFF");
            }
            else
            {
                Shader.DisableKeyword("SHOWMODE_ON");
                Shader.EnableKeyword("SHOWMODE_OFF");
            }
        }

        get { return showMode; }
    }

    public float InitFixedDeltaTime{get{ return fixedDeltaTime; } }

    protected override void Awake()
    {
        base.Awake();
        // Captured before anything else here runs, so InitFixedDeltaTime keeps the starting fixed
        // step even if it is changed later.
        fixedDeltaTime = Time.fixedDeltaTime;

        Application.targetFrameRate = 30;
        Shader.WarmupAllShaders();
        Init();
    }

    void Init()
    {
        Shader.EnableKeyword("LM_ON");
        Shader.DisableKeyword("LM_OFF");

        // Writes the field directly and sets the keywords explicitly because the setter would skip
        // the update when the field already holds false.
        overexpose = false;
        Shader.DisableKeyword("OVEREXPOSE_ON");
        Shader.EnableKeyword("OVEREXPOSE_OFF");

        showMode = false;
        Shader.DisableKeyword("SHOWMODE_ON");
        Shader.EnableKeyword("SHOWMODE_OFF");

        highlight = false;
        Shader.DisableKeyword("HIGHLIGHT_ON");
        Shader.EnableKeyword("HIGHLIGHT_OFF");

        Intensity = 1.0f;
        ExposeFactor = 1.0f;
    }
}
