/*
 * Tracks which of twelve modules the player owns and which module is bound to each of five slots.
 * The slots are left (-1), right (1), center (0), and a center-left (-2) / center-right (2) pair
 * that takes center's place. Ownership is kept as a bool array and persisted as a long bitfield
 * through Save and Load. Slot choices are written by name to SaveSystem on every change and read
 * back in Start. A static instance lets the static members serve other scripts once Awake has run.
 * UpdateModuleUI mirrors the slots to five bar images and sets each module's material emission.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

using Mathf = UnityEngine.Mathf;

public class ModuleLists : Saveable
{
	/// <summary>
	/// Inspector data for one module. name is the key used by saves, lookups and input queries, and
	/// an empty name marks an empty slot.
	/// </summary>
	[System.Serializable]
	public struct ModuleData
	{
		public string name;
		public string displayName;
		public Color color;
		public Sprite baseImage;
		public Sprite barImage;
		public Sprite barImageLeft;
		public Sprite barImageRight;
		public bool isCenter;
		public Material moduleMaterial;
		/// <summary>
		/// Sort key for the radial menu's lists.
		/// </summary>
		public float menuPosition;
	}

	public ModuleData[] allModules;
	/// <summary>
	/// Indexed in step with allModules; the loops here assume exactly 12 entries.
	/// </summary>
	private bool[] hasModule;

	[HideInInspector] public List<ModuleData> lrModules;
	[HideInInspector] public List<ModuleData> centerModules;

	public Image moduleLeftImage;
	public Image moduleCenterImage;
	public Image moduleRightImage;
	public Image moduleCenterLeftImage;
	public Image moduleCenterRightImage;

	public int    minimumModules;
	public int    maximumModules;

	private ModuleData left;
	private ModuleData center;
	private ModuleData right;
	private ModuleData centerLeft;
	private ModuleData centerRight;

	private static ModuleLists instance;

	private void Awake()
	{
		instance = this;
		// Nothing is owned until a bitfield is applied in Start or Load.
		hasModule = new bool[12];

		lrModules = new List<ModuleData>();
		centerModules = new List<ModuleData>();
		foreach (ModuleData module in allModules)
		{
			// Sort out into two lists
			if (module.isCenter)
				centerModules.Add(module);
			else
				lrModules.Add(module);
		}

		// OrderBy is stable, so modules with equal menuPosition keep their allModules order.
		centerModules = centerModules.OrderBy(module => module.menuPosition).ToList();
		lrModules = lrModules.OrderBy(module => module.menuPosition).ToList();

		// Every slot starts empty, so UpdateModuleUI hides all bar images until choices are
		// loaded.
		left = nullModule;
		center = nullModule;
		right = nullModule;
		centerLeft = nullModule;
		centerRight = nullModule;

		UpdateModuleUI();
	}

	private void SaveModuleChoices()
	{
		// An empty slot writes "", which LoadModule treats as unset.
		SaveSystem.SetString(":ModuleLeft", left.name);
		SaveSystem.SetString(":ModuleCenter", center.name);
		SaveSystem.SetString(":ModuleRight", right.name);
		SaveSystem.SetString(":ModuleCenterLeft", centerLeft.name);
		SaveSystem.SetString(":ModuleCenterRight", centerRight.name);
	}

	private void LoadModuleChoices()
	{
		LoadModule(":ModuleLeft", out left, -1);
		LoadModule(":ModuleCenter", out center, 0);
		LoadModule(":ModuleRight", out right, 1);
		LoadModule(":ModuleCenterLeft", out centerLeft, -2);
		LoadModule(":ModuleCenterRight", out centerRight, 2);
	}

	/// <summary>
	/// When the stored name is missing, empty or not owned, the slot becomes empty; left then falls
	/// back to "jump" and center to "shoot" through SetModule. Because module aliases the slot
	/// field, SetModule's assignment survives the return. A fallback that is not owned leaves the
	/// slot empty.
	/// </summary>
	private void LoadModule(string key, out ModuleData module, int lcr)
	{
		string moduleName = SaveSystem.GetString(key);
		if (moduleName == null || moduleName == "" || !HasModule(moduleName))
		{
			module = nullModule;
			if (lcr == -1)
				SetModule(lcr, "jump");
			if (lcr == 0)
				SetModule(lcr, "shoot");
			return;
		}
		// Copies the full data of the module whose name matches.
		foreach (ModuleData thisModule in allModules) {
			if (thisModule.name == moduleName)
			{
				module = thisModule;
				return;
			}
		}
		module = nullModule;
	}

	void Start()
	{
		// Temporary for demo
		string moduleSetting = PlayerPrefs.GetString("ModuleSetting", "keep");
		Debug.Log("THE MODULE SETTING IS: " + moduleSetting);
		if (moduleSetting == "all")
			ModulesFromBitfield(4095);
		else if (moduleSetting == "maximum")
			ModulesFromBitfield(maximumModules);
		else if (moduleSetting == "minimum")
			ModulesFromBitfield(minimumModules);
		PlayerPrefs.SetString("ModuleSetting", "keep");

		// Demo debug thing
		if (FindObjectOfType<SaveSystem>() == null)
			ModulesFromBitfield(4095);

		// Choices load after ownership is settled, because LoadModule rejects modules HasModule
		// reports as not owned.
		LoadModuleChoices();
		UpdateModuleUI();
	}

	private void UpdateModuleUI()
	{
		moduleLeftImage.sprite = left.barImage;
		moduleCenterImage.sprite = center.barImage;
		moduleRightImage.sprite = right.barImage;
		// The split center halves use their side-specific sprites.
		moduleCenterLeftImage.sprite = centerLeft.barImageLeft;
		moduleCenterRightImage.sprite = centerRight.barImageRight;

		moduleLeftImage.enabled = left.name != "";
		moduleCenterImage.enabled = center.name != "";
		moduleRightImage.enabled = right.name != "";
		moduleCenterLeftImage.enabled = centerLeft.name != "";
		moduleCenterRightImage.enabled = centerRight.name != "";

		// i follows the allModules index so that it lines up with hasModule.
		int i = 0;
		foreach (ModuleData thisModule in allModules)
		{
			if (left.name == thisModule.name || center.name == thisModule.name || right.name == thisModule.name ||
				centerLeft.name == thisModule.name || centerRight.name == thisModule.name)
			{
				// Bound modules glow white, owned but unbound ones dim gray at 0.2, and unowned
				// ones black.
				thisModule.moduleMaterial.SetColor("_EmissionColor", new Color( 1.0f,  1.0f,  1.0f,  1.0f));
			}
			else if (hasModule[i])
			{
				thisModule.moduleMaterial.SetColor("_EmissionColor", new Color(0.2f,  0.2f,  0.2f,  1.0f));
			}
			else
			{
				thisModule.moduleMaterial.SetColor("_EmissionColor", new Color(0.0f,  0.0f,  0.0f,  1.0f));
			}
			i++;
		}
	}

	public void SetModule(int lcr, string moduleName)
	{
		// Names that are not owned or not found are ignored.
		if (!HasModule(moduleName)) return;
		
		ModuleData? maybeModule = GetModuleFromName(moduleName);
		if (maybeModule is ModuleData module)
		{
			SetModule(lcr, module);
		}
	}

	public void SetModule(int lcr, ModuleData module)
	{
		// Center and the split pair exclude each other: setting either half clears center, and
		// setting center (0 or any unlisted value) clears both halves. Both halves can be set at
		// the same time. Every call saves the choices and refreshes the UI.
		if(lcr == -1)
			left = module;
		else if(lcr == 1)
			right = module;
		else if(lcr == -2)
		{
			centerLeft = module;
			center = nullModule;
		}
		else if (lcr == 2)
		{
			centerRight = module;
			center = nullModule;
		}
		else
		{
			center = module;
			centerLeft = nullModule;
			centerRight = nullModule;
		}
		
		
		SaveModuleChoices();
		UpdateModuleUI();
	}

	public ModuleData GetLeftModule()
	{
		return left;
	}

	public ModuleData GetCenterModule()
	{
		return center;
	}

	public ModuleData GetRightModule()
	{
		return right;
	}

	public ModuleData GetCenterLeftModule()
	{
		return centerLeft;
	}

	public ModuleData GetCenterRightModule()
	{
		return centerRight;
	}

	public ModuleData GetModule(int lcr)
	{
		if (lcr == -1)
			return left;
		if (lcr == 1)
			return right;
		if (lcr == -2)
			return centerLeft;
		if (lcr == 2)
			return centerRight;
		// Any value other than -1, 1, -2 or 2 reads center, matching SetModule's default.
		return center;
	}

	/// <summary>
	/// Returns the strongest input among the buttons whose slots hold this module: Cross for left,
	/// Square for right, Triangle for center and center-left, Circle for center-right. Taking the
	/// max lets either button work when the module is bound twice. Returns 0 when the module is
	/// unbound.
	/// </summary>
	public static float GetControl(string moduleName)
	{
		float output = 0.0f;

		if (instance.left.name == moduleName)
		{
			output = Mathf.Max(output, InputSystem.GetControl("Cross"));
		}

		if (instance.right.name == moduleName)
		{
			output = Mathf.Max(output, InputSystem.GetControl("Square"));
		}

		if (instance.center.name == moduleName)
		{
			output = Mathf.Max(output, InputSystem.GetControl("Triangle"));
		}

		if (instance.centerLeft.name == moduleName)
		{
			output = Mathf.Max(output, InputSystem.GetControl("Triangle"));
		}

		if (instance.centerRight.name == moduleName)
		{
			output = Mathf.Max(output, InputSystem.GetControl("Circle"));
		}

		return output;
	}

	/// <summary>
	/// Only the center slot has an alternate input (Circle); the split halves never report one.
	/// </summary>
	public static float GetAltControl(string moduleName)
	{
		if (instance.center.name == moduleName)
		{
			return InputSystem.GetControl("Circle");
		}

		return 0.0f;
	}

	public static ModuleData? GetModuleFromName(string moduleName)
	{
		// Linear search over the twelve modules; returns null when no name matches.
		for (int i = 0; i < 12; i++)
			if (instance.allModules[i].name == moduleName)
				return instance.allModules[i];
		return null;
	}

	/// <summary>
	/// "jump" is always owned, and "shoot" is always owned in the two named scenes. Otherwise only
	/// jump, shoot and shadow consult the ownership array; any other name returns false.
	/// </summary>
	public static bool HasModule(string moduleName)
	{
		if (moduleName == "jump")
			return true;
		if (moduleName == "shoot")
			if (SceneManager.GetActiveScene().name == "datacenter" || SceneManager.GetActiveScene().name == "sraev_mini_golf")
				return true;
		if (moduleName == "jump" || moduleName == "shoot" || moduleName == "shadow")
		{
			for (int i = 0; i < 12; i++)
				if (instance.allModules[i].name == moduleName)
					return instance.hasModule[i];
		}
		return false;
	}

	/// <summary>
	/// Marks every matching index owned without refreshing the UI or writing the choices.
	/// </summary>
	public static void GiveModule(string moduleName)
	{
		for (int i = 0; i < 12; i++)
			if (instance.allModules[i].name == moduleName)
				instance.hasModule[i] = true;
	}

	/// <summary>
	/// Places a module in the first empty slot of its kind. Center modules go only into an empty
	/// center, and side modules fill left first, then right. Nothing changes when the target slots
	/// are taken. Ownership is not checked here.
	/// </summary>
	public static void AutoBindModule(string moduleName)
	{
		ModuleData? maybeModule = GetModuleFromName(moduleName);
		if (maybeModule is not ModuleData module)
			return;

		if (module.isCenter)
		{
			if (instance.center.name == "")
			{
				instance.SetModule(0, module);
			}
		}
		else
		{
			if (instance.left.name == "")
			{
				instance.SetModule(-1, module);
				return;
			}
			if (instance.right.name == "")
			{
				instance.SetModule(1, module);
				return;
			}
		}
	}

	private void ModulesFromBitfield(long bitfield)
	{
		// Replaces the whole ownership array with twelve entries decoded from the bitfield.
		hasModule = BitfieldUtility.FromBitfield(bitfield, 12);
	}

	public override string Save()
	{
		string bits = BitfieldUtility.ToBitfield(hasModule).ToString();
		// The same bits are mirrored to ":ModuleLists" so GetModuleLists can read ownership
		// without this instance.
		SaveSystem.SetString(":ModuleLists", bits);
		return bits;
	}

	public override void Load(string saveData)
	{
		// long.Parse throws if the saved text is not an integer.
		long bitfield = long.Parse(saveData);
		Debug.Log("PARSED " + bitfield);
		ModulesFromBitfield(bitfield);
	}

	public static bool[] GetModuleLists()
	{
		// A missing key falls back to "0", meaning nothing is owned.
		return BitfieldUtility.FromBitfield(long.Parse(SaveSystem.GetString(":ModuleLists") ?? "0"), 12);
	}

	/// <summary>
	/// Sentinel for an empty slot: its empty name is what UpdateModuleUI and AutoBindModule test,
	/// and it has no sprites.
	/// </summary>
	private ModuleData nullModule = new ModuleData
	{
		name = "",
		displayName = "none",
		color = Color.magenta,
		baseImage = null,
		barImage = null,
		barImageLeft = null,
		barImageRight = null,
		isCenter = false
	};
}
