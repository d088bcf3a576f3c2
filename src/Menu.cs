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

    public int firstSelectedIndex;

    [HideInInspector]
    public int selectedIndex;

    private int offsetIndex = 0;

    private int lastMouseSelectedIndex;

    private float offsetTimer;

    private Vector3 lastMousePosition;

    [HideInInspector]
    public Menu previousMenu;

    public bool isFirstMenu;

    public Transform leftRightArrows;

    public static float clickDelay;

    private void Start()
    {
        MenuOption[] array = options;
        foreach (MenuOption menuOption in array)
        {
            menuOption.parentMenu = this;
        }

        selectedIndex = firstSelectedIndex;
        offsetIndex = 0;

        array = options;
        foreach (MenuOption menuOption2 in array)
        {
            menuOption2.selected = menuOption2 == options[selectedIndex];
            menuOption2.SkipAnimation();
        }
    }

    private void Update()
    {
        bool justChangedOption = false;
        offsetTimer -= Time.unscaledDeltaTime;
        clickDelay -= Time.unscaledDeltaTime;
        Ray ray = Camera.main.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        Plane plane = new Plane(base.transform.TransformDirection(Vector3.back), base.transform.position);
        float enter;
        Vector3 vector = Vector3.zero;
        int num = -1;
        if (plane.Raycast(ray, out enter) && !InputSystem.ShouldSuppress())
        {
            Vector3 point = ray.GetPoint(enter);
            Vector3 vector2 = base.transform.InverseTransformPoint(point);
            vector = vector2;
            float num2 = -400f + 250f * (float)offsetIndex;
            num = Mathf.FloorToInt((vector2.y - num2) / -250f);
            if ((Input.mousePosition != lastMousePosition || num < offsetIndex + 1 || num > offsetIndex + 3) && num != lastMouseSelectedIndex && offsetTimer <= 0f)
            {
                lastMouseSelectedIndex = num;
                if (num >= 0 && num < options.Length)
                {
                    selectedIndex = num;
                    MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(selectSound);
                    justChangedOption = true;
                }
            }
            lastMousePosition = Input.mousePosition;
        }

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
        Adjustment component = options[selectedIndex].GetComponent<Adjustment>();
        HasMenuValue component2 = options[selectedIndex].GetComponent<HasMenuValue>();
        if (component != null)
        {
            pauseMenu.isTopMode = true;
            valueText.text = component.GetCurrentValue();
            leftRightArrows.localPosition = new Vector3(1600f, options[selectedIndex].transform.localPosition.y - 100f, 0f);
            if (InputSystem.GetControlPressed("Horizontal", true) || InputSystem.GetControlPressed("Yaw", true))
            {
                MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(pressSound);
                pauseMenu.MoveTop(1);
                component.AdjustRight();
                options[selectedIndex].callback.Invoke();
            }
            if (InputSystem.GetControlPressedNeg("Horizontal", true) || InputSystem.GetControlPressedNeg("Yaw", true))
            {
                MenuSounds.instance.GetComponent<AudioSource>().PlayOneShot(pressSound);
                pauseMenu.MoveTop(-1);
                component.AdjustLeft();
                options[selectedIndex].callback.Invoke();
            }

            if (InputSystem.GetControlPressed("Cross", true) || InputSystem.GetControlPressed("Triangle", true) || (Input.GetKeyDown("mouse 0") && !InputSystem.ShouldSuppress()))
            {
                if (num == selectedIndex && vector.x > 1400f && vector.x < 1600f && clickDelay <= 0f)
                {
                    clickDelay = 0.1f;
                    pauseMenu.MoveTop(-1);
                    component.AdjustLeft();
                    options[selectedIndex].callback.Invoke();
                }

                if (num == selectedIndex && vector.x > 1600f && vector.x < 1800f && clickDelay <= 0f)
                {
                    clickDelay = 0.1f;
                    pauseMenu.MoveTop(1);
                    component.AdjustRight();
                    options[selectedIndex].callback.Invoke();
                }
            }
        }
        else if (component2 != null)
        {
            pauseMenu.isTopMode = false;
            if (valueText != null)
            {
                valueText.text = component2.GetCurrentValue();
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
        for (int k = 0; k < options.Length; k++)
        {
            MenuOption menuOption = options[k];
            menuOption.selected = k == selectedIndex;
            menuOption.yOffset = offsetIndex;
        }
        int num3 = offsetIndex;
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
        if (offsetIndex > options.Length - 5)
        {
            offsetIndex = options.Length - 5;
        }
        if (offsetIndex < 0)
        {
            offsetIndex = 0;
        }
        if (num3 != offsetIndex)
        {
            offsetTimer = 0.2f;
        }
        descriptionText.text = options[selectedIndex].description;
        if (leftRightArrows != null)
        {
            Image[] componentsInChildren = leftRightArrows.GetComponentsInChildren<Image>();
            foreach (Image image in componentsInChildren)
            {
                float num4 = Mathf.Clamp01(3f - Mathf.Abs((leftRightArrows.localPosition.y + 900f) / 250f));
                image.color = new Color(1f, 1f, 1f, num4);
            }
        }
    }

    public void DisableForTwoSeconds()
    {
        base.enabled = false;
        Invoke("ReEnableAfterTwoSeconds", 2f);
    }

    private void ReEnableAfterTwoSeconds()
    {
        base.enabled = true;
    }

    public void EnterMenu()
    {
        previousMenu = OverlayCamera.currentMenu;
        isFirstMenu = previousMenu == null;
        if (!isFirstMenu)
        {
            previousMenu.gameObject.SetActive(false);
        }
        base.gameObject.SetActive(true);
        selectedIndex = firstSelectedIndex;
        offsetIndex = 0;
        MenuOption[] array = options;
        foreach (MenuOption menuOption in array)
        {
            menuOption.selected = menuOption == options[selectedIndex];
            menuOption.SkipAnimation();
        }
        OverlayCamera.currentMenu = this;
    }

    public void ExitMenu()
    {
        if (isFirstMenu)
        {
            FindObjectOfType<OverlayCamera>().Unpause();
            return;
        }
        previousMenu.gameObject.SetActive(true);
        OverlayCamera.currentMenu = previousMenu;
        base.gameObject.SetActive(false);
    }
}
