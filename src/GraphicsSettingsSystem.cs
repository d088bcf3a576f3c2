/*
 * Loads graphics options from PlayerPrefs and pushes them into the main camera, QualitySettings, a
 * post-processing profile and the screen. While doing so it keeps a snapshot of the values each
 * apply replaced, so one step can be undone. The current values live in static fields set at Start
 * through LoadSettings and then ApplySettings. Changes take effect through ApplySettings and are
 * stored by SaveSettings. RevertSettings swaps the snapshot back in and applies it.
 */
using System.Text;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using TMPro;

using Object = UnityEngine.Object;
using UnityRandom = UnityEngine.Random;

public class GraphicsSettingsSystem : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null until this component has started.
    /// </summary>
    public static GraphicsSettingsSystem instance;

    public UnityEngine.PostProcessing.PostProcessingProfile profile;

    public ShaderSettings defaultSettings;

    /// <summary>
    /// Built by LoadSettings as a runtime instance filled from JSON, so editing it never changes
    /// the defaultSettings asset.
    /// </summary>
    public static ShaderSettings currentSettings;
    /// <summary>
    /// Holds what the latest ApplySettings overwrote. It is replaced on every apply.
    /// </summary>
    private static ShaderSettings backupSettings;

    /// <summary>
    /// Used as color-grading post-exposure. At 0.01 or below, color grading is turned off.
    /// </summary>
    public static float brightness;
    private static float backupBrightness;

    public static Resolution resolution;
    private static Resolution backupResolution;

    public static FullScreenMode fullScreenMode;
    private static FullScreenMode backupFullScreenMode;

    public static int vSyncs;
    private static int backupVSyncs;

    // Start is called before the first frame update
    private void Start()
    {
        instance = this;
        // Loading has to come first because ApplySettings reads currentSettings.
        LoadSettings();
        ApplySettings();
    }

    public void LoadSettings()
    {
        // The default asset is serialized so it can serve as the fallback JSON when nothing has
        // been saved yet.
        string defaultSettingsJson = JsonUtility.ToJson(defaultSettings);
        currentSettings = ScriptableObject.CreateInstance<ShaderSettings>();
        // Fields missing from the stored JSON keep the values of the fresh instance, not those of
        // the default asset.
        JsonUtility.FromJsonOverwrite(PlayerPrefs.GetString("ShaderSettings", defaultSettingsJson), currentSettings);

        brightness = PlayerPrefs.GetFloat("Brightness", 2f);

        resolution = new Resolution();
        resolution.width = PlayerPrefs.GetInt("Width", 1280);
        resolution.height = PlayerPrefs.GetInt("Height", 720);
        // Refresh rate is always 60 here and is never saved. ApplySettings passes only the width,
        // height and mode to the screen.
        resolution.refreshRate = 60;

        // The mode is stored as its integer value, with windowed as the default.
        fullScreenMode = (FullScreenMode)PlayerPrefs.GetInt("FullScreenMode", (int)FullScreenMode.Windowed);

        vSyncs = PlayerPrefs.GetInt("VSyncs", 0);
    }

    /// <summary>
    /// Only persists the values. Nothing on screen changes until ApplySettings runs.
    /// </summary>
    public void SaveSettings()
    {
        PlayerPrefs.SetString("ShaderSettings", JsonUtility.ToJson(currentSettings));

        PlayerPrefs.SetFloat("Brightness", brightness);

        PlayerPrefs.SetInt("Width", resolution.width);
        PlayerPrefs.SetInt("Height", resolution.height);

        PlayerPrefs.SetInt("FullScreenMode", (int)fullScreenMode);

        PlayerPrefs.SetInt("VSyncs", vSyncs);

        PlayerPrefs.Save();
    }

    public void SetDOF(float dof)
    {
        // The settings are read out, changed and assigned back, so the profile picks up the new
        // focal length.
        DepthOfFieldModel.Settings depthOfFieldSettings = profile.depthOfField.settings;
        depthOfFieldSettings.focalLength = dof;
        profile.depthOfField.settings = depthOfFieldSettings;
    }

    public void ApplySettings()
    {
        // A new snapshot is made on each call, so RevertSettings can only step back one apply.
        backupSettings = new ShaderSettings();

        /* rendering path */
        backupSettings.renderingPath = Camera.main.renderingPath;
        Camera.main.renderingPath = currentSettings.renderingPath;

        /* shadows */
        backupSettings.shadows = QualitySettings.shadows;
        QualitySettings.shadows = currentSettings.shadows;

        /* shadow resolution */
        backupSettings.shadowResolution = QualitySettings.shadowResolution;
        QualitySettings.shadowResolution = currentSettings.shadowResolution;

        /* shadow cascades */
        backupSettings.shadowCascades = QualitySettings.shadowCascades;
        QualitySettings.shadowCascades = currentSettings.shadowCascades;

        /* anti-aliasing */
        backupSettings.antiAliasing = profile.antialiasing.enabled;
        profile.antialiasing.enabled = currentSettings.antiAliasing;

        /* reflections */
        ScreenSpaceReflectionModel.Settings ssrSettings = profile.screenSpaceReflection.settings;

        // The current profile state is folded into three levels: disabled gives None, enabled with
        // High resolution gives High, and any other enabled state gives Low.
        if (profile.screenSpaceReflection.enabled && ssrSettings.reflection.reflectionQuality == ScreenSpaceReflectionModel.SSRResolution.High)
        {
            backupSettings.reflections = ShaderSettings.ReflectionQuality.High;
        }
        else if (profile.screenSpaceReflection.enabled)
        {
            backupSettings.reflections = ShaderSettings.ReflectionQuality.Low;
        }
        else
        {
            backupSettings.reflections = ShaderSettings.ReflectionQuality.None;
        }

        profile.screenSpaceReflection.enabled = currentSettings.reflections != ShaderSettings.ReflectionQuality.None;
        // The resolution is written even when the effect is off, so None leaves SSR disabled with
        // Low resolution.
        ssrSettings.reflection.reflectionQuality = (currentSettings.reflections == ShaderSettings.ReflectionQuality.High) ? ScreenSpaceReflectionModel.SSRResolution.High : ScreenSpaceReflectionModel.SSRResolution.Low;
        profile.screenSpaceReflection.settings = ssrSettings;

        /* DOF */
        backupSettings.depthOfField = profile.depthOfField.enabled;
        profile.depthOfField.enabled = currentSettings.depthOfField;

        /* motion blur */
        MotionBlurModel.Settings motionBlurSettings = profile.motionBlur.settings;

        // Motion blur is kept as a fraction of a full 360° shutter. A shutter angle of 180 backs
        // up as 0.5, and applying 0.5 sets 180. Values of 0.01 or below switch the effect off.
        backupSettings.motionBlur = motionBlurSettings.shutterAngle / 360f;

        profile.motionBlur.enabled = currentSettings.motionBlur > 0.01f;
        motionBlurSettings.shutterAngle = 360f * currentSettings.motionBlur;

        profile.motionBlur.settings = motionBlurSettings;

        /* bloom */
        BloomModel.Settings bloomSettings = profile.bloom.settings;

        backupSettings.bloom = bloomSettings.bloom.intensity;

        // Bloom follows the same threshold. The intensity is still written when bloom is switched
        // off.
        profile.bloom.enabled = currentSettings.bloom > 0.01f;
        bloomSettings.bloom.intensity = currentSettings.bloom;

        profile.bloom.settings = bloomSettings;

        /* chromatic aberration */
        backupSettings.chromaticAberration = profile.chromaticAberration.enabled;
        profile.chromaticAberration.enabled = currentSettings.chromaticAberration;

        /* grain */
        backupSettings.grain = profile.grain.enabled;
        profile.grain.enabled = currentSettings.grain;

        /* vignette */
        backupSettings.vignette = profile.vignette.enabled;
        profile.vignette.enabled = currentSettings.vignette;



        // Every object tagged NeedsShadows must carry a Light. Its light is switched off whenever
        // shadows are disabled.
        GameObject[] shadowObjects = GameObject.FindGameObjectsWithTag("NeedsShadows");
        foreach (GameObject light in shadowObjects)
        {
            light.GetComponent<Light>().enabled = currentSettings.shadows != ShadowQuality.Disable;
        }


        ColorGradingModel.Settings colorGradingSettings = profile.colorGrading.settings;

        backupBrightness = colorGradingSettings.basic.postExposure;

        // With the default brightness of 2, color grading is enabled with a post-exposure of 2.
        profile.colorGrading.enabled = brightness > 0.01f;
        colorGradingSettings.basic.postExposure = brightness;

        profile.colorGrading.settings = colorGradingSettings;
        


        // The snapshot records the actual window size and current refresh rate, not the stored
        // resolution field.
        backupResolution = new Resolution { width = Screen.width, height = Screen.height, refreshRate = Screen.currentResolution.refreshRate };
        backupFullScreenMode = Screen.fullScreenMode;
        Screen.SetResolution(resolution.width, resolution.height, fullScreenMode);

        backupVSyncs = QualitySettings.vSyncCount;
        QualitySettings.vSyncCount = vSyncs;
    }

    /// <summary>
    /// currentSettings becomes the snapshot object itself. ApplySettings then snapshots what it
    /// replaces, so a second revert returns to the state that was undone. Nothing is written to
    /// PlayerPrefs.
    /// </summary>
    public void RevertSettings()
    {
        currentSettings = backupSettings;

        brightness = backupBrightness;

        resolution = backupResolution;
        fullScreenMode = backupFullScreenMode;

        vSyncs = backupVSyncs;

        ApplySettings();
    }

    /// <summary>
    /// Persists first and then applies, so the stored values match what is shown.
    /// </summary>
    public void SaveAndApplySettings()
    {
        SaveSettings();
        ApplySettings();
    }

    public void SendSettingsMessage()
    {
        // Hands over a reference to the current settings object, not a separate copy.
        OneMessage.objValue = currentSettings;
    }
}
