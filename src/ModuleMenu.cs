/*
 * Radial menu for binding modules to slots while D-pad directions are held. Update turns the held
 * directions into a slot index and pauses the game while the menu is open. It rebuilds the wedges
 * when the menu opens or the slot changes. It then maps the mouse or stick direction to a wedge.
 * The selected wedge's module is bound through lists.SetModule on every frame the menu stays open,
 * so no confirm step exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mathf = UnityEngine.Mathf;

public class ModuleMenu : MonoBehaviour
{
	public GameObject wedgePrefab;
	private List<ModuleLists.ModuleData> moduleData;
	private List<ModuleWedge> wedges;

	public ModuleLists lists;

	public Image moduleImage;
	public Text moduleName;

	private List<float> radii;

	private int selected;
	private int lcr;

	private bool isActive;

	void Start()
	{
		isActive = false;
		wedges = new List<ModuleWedge>();
	}

	void Update()
	{
		bool left =     (InputSystem.GetControl("DLeft") > 0.5f);
		bool center =   (InputSystem.GetControl("DDown") > 0.5f);
		bool right =    (InputSystem.GetControl("DRight")> 0.5f);
		bool wasActive = isActive;
		int lastLcr = lcr;

		isActive = left || center || right;
		// Down alone or nothing gives 0, and right overrides left when both are held. With
		// selfUpgrades[5], down plus a side selects the split halves -2 or 2.
		lcr = 0;
		if (left)
			lcr = -1;
		if (right)
			lcr = 1;
		if (MarbleUpgrades.instance.selfUpgrades[5])
		{
			if (left && center)
				lcr = -2;
			if (right && center)
				lcr = 2;
		}

		if (!isActive && wasActive)
		{
			OverlayCamera.gameIsPaused = false;
		}
		else if (!wasActive && isActive)
		{
			// If something else had already paused the game, the press leaves the menu closed.
			isActive = !OverlayCamera.gameIsPaused;
			OverlayCamera.gameIsPaused = true;
		}

		// Anything else unpausing the game also closes the menu.
		if (!OverlayCamera.gameIsPaused)
		{
			isActive = false;
		}

		// Wedges are torn down on close or slot change; the next block recreates them only if the
		// menu is still open.
		if ((!isActive && wasActive) || (lcr != lastLcr))
		{
			// Destroy the existing wedges
			for (int i = 0; i < wedges.Count; i++)
			{
				Destroy(wedges[i].gameObject);
			}
			wedges = new List<ModuleWedge>();
		}

		if ((!wasActive && isActive) || (isActive && lcr != lastLcr))
		{
			CreateWedges();
		}

		// If active, position wedges around the circle
		moduleImage.enabled = isActive;

		if (!isActive)
		{
			moduleName.text = "";
			return;
		}

		for (int i = 0; i < wedges.Count; i++)
		{
			// Radii ease toward 1 for the selection and 0.85 for the rest using unscaled time.
			// Alpha is radius^4, so an unselected wedge settles near 0.85^4 ≈ 0.52.
			if (i == selected)
				radii[i] = Mathf.Lerp(radii[i], 1.00f, 7.5f * Time.unscaledDeltaTime);
			else
				radii[i] = Mathf.Lerp(radii[i], 0.85f, 7.5f * Time.unscaledDeltaTime);
			Color wedgeColor = moduleData[i].color;
			wedgeColor.a = Mathf.Pow(radii[i], 4.0f);

			float min, max;
			if (wedges.Count == 1)
			{
				min = 0.0f;
				max = 360.0f;
			}
			else
			{
				// Wedge i is centered at 360*i/n degrees with half-width 180/n - 5. For n=4 that
				// gives centers 0, 90, 180, 270 and 80-degree wedges with 10-degree gaps.
				float centerAngle = 360.0f * i / wedges.Count;
				float width = 180.0f / wedges.Count - 5.0f;
				min = centerAngle - width;
				max = centerAngle + width;
			}

			wedges[i].SetAppearance(min, max, radii[i], wedgeColor);
		}

		// Check for selected
		Vector2 mouse = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
		// The stick is scaled by 20 and added to mouse motion. Input with magnitude at or below 10
		// keeps the previous selection.
		mouse += 20.0f * new Vector2(InputSystem.GetControl("Yaw"), InputSystem.GetControl("Pitch"));
		if (mouse.magnitude > 10.0f)
		{
			// Converts the direction to degrees clockwise from up, matching the wedge layout.
			// Stick right: atan2 gives 0, so angle is 90; with 4 wedges 90/360*4 rounds to wedge
			// 1. Rounding up to n wraps to wedge 0. Disabled wedges for unowned modules cannot be
			// selected.
			float angle = Mathf.Atan2(mouse.y, mouse.x);
			angle *= (180.0f / Mathf.PI);
			angle = 90.0f - angle;
			if (angle < 0.0f) angle += 360.0f;
			angle /= 360.0f;
			angle *= wedges.Count;
			int next = Mathf.RoundToInt(angle);
			if (next == wedges.Count)
				next = 0;
			if (wedges[next].isActiveAndEnabled)
			{
				selected = next;
			}
		}

		// Update module UI elements
		if (selected < 0)
		{
			moduleImage.enabled = false;
			moduleName.text = "";
			return;
		}
		moduleName.text = moduleData[selected].displayName;
		moduleImage.sprite = moduleData[selected].baseImage;

		lists.SetModule(lcr, moduleData[selected]);
	}

	private void CreateWedges()
	{
		// Slot 0 uses the center list, while every other slot, the split halves included, uses the
		// side list. An empty list closes the menu and unpauses.
		wedges = new List<ModuleWedge>();
		radii = new List<float>();
		if (lcr == 0)
			moduleData = lists.centerModules;
		else
			moduleData = lists.lrModules;

		if (moduleData.Count == 0)
		{
			isActive = false;
			OverlayCamera.gameIsPaused = false;
			return;
		}

		// The initial selection is the module already bound to the slot, if any.
		selected = -1;
		for (int i = 0; i < moduleData.Count; i++)
		{
			var wedgeObj = Instantiate(wedgePrefab, transform);
			var wedge = wedgeObj.GetComponent<ModuleWedge>();
			wedges.Add(wedge);
			radii.Add(0.0f);
			// Disable if you don't have the module
			if (!ModuleLists.HasModule(moduleData[i].name))
				wedgeObj.SetActive(false);
			if (moduleData[i].name == lists.GetModule(lcr).name)
				selected = i;
		}
	}
}
