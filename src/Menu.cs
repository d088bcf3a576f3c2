/*
 * Drives one scrollable list of MenuOption rows, handling mouse hover, vertical controls,
 * left/right value adjustment, confirm and back. Rows are 250 local units apart. offsetIndex picks
 * which rows are in view, and each MenuOption reads it as yOffset to animate its position.
 * EnterMenu and ExitMenu form a stack through previousMenu and the static
 * OverlayCamera.currentMenu. Timing uses unscaled time because OverlayCamera sets the time scale
 * to zero while paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public AudioClip selectSound;

    public AudioClip pressSound;

    public PauseMenu pauseMenu;

    public MenuOption[] options;

    public Text descriptionText;

    public Text valueText;

    /// <summary>
    /// The row selected on Start and on every EnterMenu; it must be a valid index into options.
    /// </summary>
    public int firstSelectedIndex;

    [HideInInspector]
    public int selectedIndex;

    /// <summary>
    /// Top of the scrolled window. Update clamps it to at most options.Length - 5 and then to at
    /// least 0.
    /// </summary>
    private int offsetIndex = 0;

    /// <summary>
    /// The row the mouse last picked, so hovering on one row does not reselect it every frame and
    /// replay the sound.
    /// </summary>
    private int lastMouseSelectedIndex;

    /// <summary>
    /// Counts down 0.2 s after each scroll, so rows sliding under a still cursor are not grabbed
    /// while they move.
    /// </summary>
    private float offsetTimer;

    private Vector3 lastMousePosition;

    [HideInInspector]
    public Menu previousMenu;

    public bool isFirstMenu;

    public Transform leftRightArrows;

    /// <summary>
    /// Static, so it is shared by every Menu: a confirm press that opens another menu cannot also
    /// trigger that menu within 0.1 s.
    /// </summary>
    public static float clickDelay;

    private void Start()
    {
        foreach (MenuOption option in options)
        {
            option.parentMenu = this;
        }

        selectedIndex = firstSelectedIndex;
        offsetIndex = 0;

        foreach (MenuOption option in options)
        {
            option.selected = option == options[selectedIndex];
            option.SkipAnimation();
        }
    }

    private void Update()
    {
        bool justChangedOption = false;
        offsetTimer -= Time.unscaledDeltaTime;
        clickDelay -= Time.unscaledDeltaTime;
        Ray ray = Camera.main.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        Plane plane = new Plane(transform.TransformDirection(Vector3.back), transform.position);
        float enter;
        Vector3 localMousePoint = Vector3.zero;
        int hoveredIndex = -1;
        if (plane.Raycast(ray, out enter) && !InputSystem.ShouldSuppress())
        {
            Vector3 point = ray.GetPoint(enter);
            localMousePoint = transform.InverseTransformPoint(point);
            // Rows run downward 250 units apart from local y -400 when unscrolled. With
            // offsetIndex 0, y -500 gives floor(-100 / -250) = 0, the first row, and y -700 gives
            // row 1.
            float firstRowTop = -400f + 250f * offsetIndex;
            hoveredIndex = Mathf.FloorToInt((localMousePoint.y - firstRowTop) / -250f);
            // The mouse takes the selection only if it moved or hovers outside rows offsetIndex+1
            // to offsetIndex+3. The row must also differ from its last pick, and no scroll may be
            // settling. This keeps a still cursor from overriding keyboard selection.
            if ((Input.mousePosition != lastMousePosition || hoveredIndex < offsetIndex + 1 || hoveredIndex > offsetIndex + 3) && hoveredIndex != lastMouseSelectedIndex && offsetTimer <= 0f)
            {
                lastMouseSelectedIndex = hoveredIndex;
                if (hoveredIndex >= 0 && hoveredIndex < options.Length)
                {
                    selectedIndex = hoveredIndex;
                    MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(selectSound);
                    justChangedOption = true;
                }
            }
            lastMousePosition = Input.mousePosition;
        }

        // A positive vertical input moves up the list, wrapping from the first row to the last.
        if (InputSystem.GetControlPressed("Vertical", true) || InputSystem.GetControlPressed("Pitch", true))
        {
            MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(selectSound);
            justChangedOption = true;
            selectedIndex--;
            if (selectedIndex < 0)
            {
                selectedIndex = options.Length - 1;
            }
        }

        if (InputSystem.GetControlPressedNeg("Vertical", true) || InputSystem.GetControlPressedNeg("Pitch", true))
        {
            MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(selectSound);
            justChangedOption = true;
            selectedIndex++;
            if (selectedIndex >= options.Length)
            {
                selectedIndex = 0;
            }
        }
        // The selected row's components choose the mode. Adjustment shows a value with arrows and
        // accepts left/right input. HasMenuValue only shows a value. With neither, the value text
        // is cleared and the arrows are moved off-screen.
        Adjustment adjustment = options[selectedIndex].GetComponent<Adjustment>();
        HasMenuValue menuValue = options[selectedIndex].GetComponent<HasMenuValue>();
        if (adjustment != null)
        {
            pauseMenu.isTopMode = true;
            valueText.text = adjustment.GetCurrentValue();
            leftRightArrows.localPosition = new Vector3(1600f, options[selectedIndex].transform.localPosition.y - 100f, 0f);
            if (InputSystem.GetControlPressed("Horizontal", true) || InputSystem.GetControlPressed("Yaw", true))
            {
                MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(pressSound);
                // Turns the pause-menu marble one 60-degree step in the same direction as the
                // value change.
                pauseMenu.MoveTop(1);
                adjustment.AdjustRight();
                options[selectedIndex].callback.Invoke();
            }
            if (InputSystem.GetControlPressedNeg("Horizontal", true) || InputSystem.GetControlPressedNeg("Yaw", true))
            {
                MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(pressSound);
                pauseMenu.MoveTop(-1);
                adjustment.AdjustLeft();
                options[selectedIndex].callback.Invoke();
            }

            if (InputSystem.GetControlPressed("Cross", true) || InputSystem.GetControlPressed("Triangle", true) || (Input.GetKeyDown("mouse 0") && !InputSystem.ShouldSuppress()))
            {
                // Clicks on the selected row between x 1400 and 1600 act as the left arrow; clicks
                // between 1600 and 1800 act as the right arrow.
                if (hoveredIndex == selectedIndex && localMousePoint.x > 1400f && localMousePoint.x < 1600f && clickDelay <= 0f)
                {
                    clickDelay = 0.1f;
                    pauseMenu.MoveTop(-1);
                    adjustment.AdjustLeft();
                    options[selectedIndex].callback.Invoke();
                }

                if (hoveredIndex == selectedIndex && localMousePoint.x > 1600f && localMousePoint.x < 1800f && clickDelay <= 0f)
                {
                    clickDelay = 0.1f;
                    pauseMenu.MoveTop(1);
                    adjustment.AdjustRight();
                    options[selectedIndex].callback.Invoke();
                }
            }
        }
        else if (menuValue != null)
        {
            pauseMenu.isTopMode = false;
            if (valueText != null)
            {
                valueText.text = menuValue.GetCurrentValue();
            }
            if (leftRightArrows != null)
            {
                leftRightArrows.localPosition = new Vector3(10000f, 10000f, 0f);
            }
        }
        else
        {
            pauseMenu.isTopMode = false;
            if (valueText != null)
            {
                valueText.text = "";
            }
            if (leftRightArrows != null)
            {
                leftRightArrows.localPosition = new Vector3(10000f, 10000f, 0f);
            }
        }
        // This runs after the adjustment branch. An arrow click handled there has already set
        // clickDelay to 0.1, so it does not also fire the row's callback here.
        if ((InputSystem.GetControlPressed("Cross", true) || InputSystem.GetControlPressed("Triangle", true) || (Input.GetKeyDown("mouse 0") && !InputSystem.ShouldSuppress())) && clickDelay <= 0f)
        {
            clickDelay = 0.1f;
            MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(pressSound);
            options[selectedIndex].callback.Invoke();
        }
        if (InputSystem.GetControlPressed("Circle", true) || InputSystem.GetControlPressed("Square", true))
        {
            MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(pressSound);
            ExitMenu();
        }
        for (int i = 0; i < options.Length; i++)
        {
            MenuOption menuOption = options[i];
            menuOption.selected = i == selectedIndex;
            menuOption.yOffset = offsetIndex;
        }
        int previousOffsetIndex = offsetIndex;
        // After a selection change, scroll just enough to keep the selected row within rows
        // offsetIndex+1 to offsetIndex+3. For example, selecting row 7 with offsetIndex 2 gives
        // offsetIndex 7 - 3 = 4.
        if (selectedIndex < offsetIndex + 1 && justChangedOption)
        {
            offsetIndex = selectedIndex - 1;
        }
        if (selectedIndex > offsetIndex + 3 && justChangedOption)
        {
            offsetIndex = selectedIndex - 3;
        }
        if (Input.mouseScrollDelta.y > 0f)
        {
            offsetIndex++;
        }
        if (Input.mouseScrollDelta.y < 0f)
        {
            offsetIndex--;
        }
        // With 8 options the window top ranges from 0 to 3; with fewer than 5 options it stays at
        // 0.
        if (offsetIndex > options.Length - 5)
        {
            offsetIndex = options.Length - 5;
        }
        if (offsetIndex < 0)
        {
            offsetIndex = 0;
        }
        if (previousOffsetIndex != offsetIndex)
        {
            offsetTimer = 0.2f;
        }
        descriptionText.text = options[selectedIndex].description;
        if (leftRightArrows != null)
        {
            foreach (Image image in leftRightArrows.GetComponentsInChildren<Image>())
            {
                // The arrows fade with distance from local y -900, the same way MenuOption rows
                // do: fully visible within 500 units, gone at 750.
                float alpha = Mathf.Clamp01(3f - Mathf.Abs((leftRightArrows.localPosition.y + 900f) / 250f));
                image.color = new Color(1f, 1f, 1f, alpha);
            }
        }
    }

    public void DisableForTwoSeconds()
    {
        // Disabling the component stops Update, so the menu ignores all input until
        // ReEnableAfterTwoSeconds runs.
        enabled = false;
        Invoke("ReEnableAfterTwoSeconds", 2f);
    }

    private void ReEnableAfterTwoSeconds()
    {
        enabled = true;
    }

    public void EnterMenu()
    {
        // Hides the menu shown before and takes its place. PauseMenu.OpenMenu clears currentMenu
        // first, so a menu opened from there becomes a first menu.
        previousMenu = OverlayCamera.currentMenu;
        isFirstMenu = previousMenu == null;
        if (!isFirstMenu)
        {
            previousMenu.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
        selectedIndex = firstSelectedIndex;
        offsetIndex = 0;
        foreach (MenuOption option in options)
        {
            option.selected = option == options[selectedIndex];
            option.SkipAnimation();
        }
        OverlayCamera.currentMenu = this;
    }

    public void ExitMenu()
    {
        // A first menu has nothing to return to, so backing out of it unpauses the game.
        if (isFirstMenu)
        {
            FindObjectOfType<OverlayCamera>().Unpause();
            return;
        }
        previousMenu.gameObject.SetActive(true);
        OverlayCamera.currentMenu = previousMenu;
        gameObject.SetActive(false);
    }
}
