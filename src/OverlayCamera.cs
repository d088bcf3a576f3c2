/*
 * Keeps global pause and overlay state in static fields that other classes read and write. Each
 * frame it sets the time scale: zero while paused, and otherwise normalTimeScale, with an extra
 * multiplier in MarbleControl.sigmaMode. It also sets the dark backgrounds, the game audio
 * low-pass cutoff and a full-screen fade. The pause key toggles between opening the pause menu and
 * Unpause. Start resets most of the static fields, since statics outlive scene loads.
 */
using UnityEngine;
using UnityEngine.Audio;

public class OverlayCamera : MonoBehaviour
{
    public static Menu currentMenu;

    public static bool gameIsPaused;

    public static bool gamePauseEnabled;

    public static bool gameIsOily;

    public static bool displayDarkBackground;

    public static bool displayDarkBackground2;

    public static float fadeSpeed;

    /// <summary>
    /// Fade level from 0 (clear) to 1 (black), moved by fadeSpeed per scaled second; because it
    /// uses scaled time, the fade halts while paused.
    /// </summary>
    private static float fadeAlpha;

    public Renderer background;

    public Renderer background2;

    public Material fadeMaterial;

    public PauseMenu pauseMenu;

    public GetModuleAnimation getModuleAnimation;

    public AudioMixer mixer;

    public static float normalTimeScale = 1f;

    private void Start()
    {
        gameIsPaused = false;
        gamePauseEnabled = true;
        gameIsOily = false;
        displayDarkBackground = false;
        displayDarkBackground2 = false;
        normalTimeScale = 1f;
        fadeSpeed = 0f;
        fadeAlpha = 0f;
    }

    private void Update()
    {
        if (gameIsPaused)
        {
            Time.timeScale = 0f;
        }
        else if (MarbleControl.sigmaMode)
        {
            Time.timeScale = normalTimeScale * 2.44949f;
        }
        else
        {
            Time.timeScale = normalTimeScale;
        }
        background.enabled = gameIsPaused || displayDarkBackground;
        background2.enabled = displayDarkBackground2;
        // The cutoff is 500 while paused, 2000 when gameIsOily, and 22000 otherwise.
        mixer.SetFloat("GameLowPassFreq", (!gameIsPaused) ? (gameIsOily ? 2000 : 22000) : 500);
        if (InputSystem.GetControlPressed("Pause", true) || Input.GetKeyDown("escape"))
        {
            if (gamePauseEnabled)
            {
                if (gameIsPaused)
                {
                    Unpause();
                }
                else
                {
                    gameIsPaused = true;
                    pauseMenu.gameObject.SetActive(true);
                    pauseMenu.OpenMenu("");
                    InputSystem.SetInMenu(true);
                    FindObjectOfType<MarbleCamera>()?.UpdatePortalOverlayVisibility();
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                    // Pausing also frees the cursor and saves the game.
                    SaveSystem.SaveGame();
                }
            }
        }
        fadeAlpha = Mathf.Clamp01(fadeAlpha + Time.deltaTime * fadeSpeed);
        fadeMaterial.color = new Color(0f, 0f, 0f, fadeAlpha);
    }

    public void ActivateGMA()
    {
        getModuleAnimation.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opens a named menu without pausing time and shows the second dark background; Unpause undoes
    /// this.
    /// </summary>
    public void MenuOutsidePause(string menuName)
    {
        pauseMenu.gameObject.SetActive(true);
        pauseMenu.OpenMenu(menuName);
        InputSystem.SetInMenu(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        displayDarkBackground2 = true;
    }

    public void Unpause()
    {
        if (currentMenu != null)
        {
            currentMenu.gameObject.SetActive(false);
        }
        // Clearing currentMenu lets the next pause start a fresh menu stack.
        currentMenu = null;
        pauseMenu.CloseMenu();
        pauseMenu.gameObject.SetActive(false);
        gameIsPaused = false;
        InputSystem.SetInMenu(false);
        FindObjectOfType<MarbleCamera>()?.UpdatePortalOverlayVisibility();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        displayDarkBackground2 = false;
    }
}
