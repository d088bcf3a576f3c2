/*
 * Sells and toggles marble upgrades through menu options. Each entry in upgrades links a
 * MenuOption to a flag in MarbleUpgrades, either moduleUpgrades or selfUpgrades at its index.
 * purchasedUpgrades records purchases at the same index as upgrades and is what gets saved.
 * HitButton derives a state, buys or toggles, then starts GimbalAnimation's arm animation. Update
 * relabels every option each frame from the same state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UpgradePurchaseManager : Saveable
{
    [Serializable]
    public struct UpgradeForPurchase
    {
        public string name;
        public string description;
        public bool isModuleUpgrade;
        public int index;
        public string moduleName;
        public int cellCost;
        public MenuOption option;
    }
    
    public UpgradeForPurchase[] upgrades;
    public bool[] purchasedUpgrades;

    /// <summary>
    /// Searches by reference and returns −1 when no upgrade uses this option. GimbalAnimation
    /// relies on that −1.
    /// </summary>
    public int GetPurchaseIndexFromMenuOption(MenuOption option)
    {
        for (int i = 0; i < upgrades.Length; i++)
        {
            if (upgrades[i].option == option) return i;
        }
        return -1;
    }

    int GetState(int ufpIndex)
    {
        UpgradeForPurchase ufp = upgrades[ufpIndex];
        // Only module upgrades can be locked, and only while their module isn't owned. Self
        // upgrades go straight to the purchase check.
        if (ufp.isModuleUpgrade && !ModuleLists.HasModule(ufp.moduleName))
        {
            return 0;
        }

        if (!purchasedUpgrades[ufpIndex])
        {
            return 1;
        }

        bool upgrade;  
        if (ufp.isModuleUpgrade)
        {
            upgrade = MarbleUpgrades.instance.moduleUpgrades[ufp.index];
        }
        else
        {
            upgrade = MarbleUpgrades.instance.selfUpgrades[ufp.index];
        }

        // After purchase, the state comes from the live MarbleUpgrades flag rather than from
        // purchasedUpgrades.
        return upgrade ? 3 : 2;
    }
    
    // 0 = locked, 1 = purchase, 2 = disabled, 3 = enabled

    public void HitButton(MenuOption menuOption)
    {
        int upgradeForPurchase = GetPurchaseIndexFromMenuOption(menuOption);
        if (upgradeForPurchase < 0) return;
        
        UpgradeForPurchase ufp = upgrades[upgradeForPurchase];
        int state = GetState(upgradeForPurchase);
        int cellCost = ufp.cellCost;
        switch (state)
        {
            case 0:
                return;
            case 1:
                // A purchase both records ownership and enables the upgrade. Too few cells returns
                // before any animation.
                if (!IonInventory.CanSpend(cellCost)) return;
                IonInventory.Spend(cellCost);
                purchasedUpgrades[upgradeForPurchase] = true;
                if (ufp.isModuleUpgrade)
                {
                    MarbleUpgrades.instance.moduleUpgrades[ufp.index] = true;
                }
                else
                {
                    MarbleUpgrades.instance.selfUpgrades[ufp.index] = true;
                }
                break;
                
            case 2:
                // Re-enabling costs nothing.
                if (ufp.isModuleUpgrade)
                {
                    MarbleUpgrades.instance.moduleUpgrades[ufp.index] = true;
                }
                else
                {
                    MarbleUpgrades.instance.selfUpgrades[ufp.index] = true;
                }
                break;
            case 3:
                if (ufp.isModuleUpgrade)
                {
                    MarbleUpgrades.instance.moduleUpgrades[ufp.index] = false;
                }
                else
                {
                    MarbleUpgrades.instance.selfUpgrades[ufp.index] = false;
                }
                break;
        }

        // Reached only after state 1–3 actions. mColor is the module whose name matches, with the
        // last match winning, and stays null when none matches, leaving the marble's color alone.
        // state 3 means the upgrade was just disabled, which reverses the pulse. The menu is
        // locked for two seconds, the same length as the arm animation.
        GimbalAnimation ga = FindObjectOfType<GimbalAnimation>();
        if (ga != null)
        {
            Color? mColor = null;
            ModuleLists.ModuleData[] md = FindObjectOfType<ModuleLists>().allModules;
            foreach (var mod in md)
            {
                if (mod.name == ufp.moduleName)
                {
                    mColor = mod.color;
                }
            }
            ga.BeginArmAnim(mColor, state == 3);
            menuOption.parentMenu.DisableForTwoSeconds();
        }

    }
    
    void Update()
    {
        for (int i = 0; i < upgrades.Length; i++)
        {
            UpgradeForPurchase ufp = upgrades[i];
            // State is computed before the null check, and options without a MenuOption are
            // skipped.
            int state = GetState(i);
            if (ufp.option == null) continue;
            
            switch (state)
            {
                case 1:
                    // The "#" prefix marks the Ion Cell cost.
                    ufp.option.GetComponent<Text>().text = ufp.name + ": #" + ufp.cellCost;
                    ufp.option.description = ufp.description + "\n(select to purchase with Ion Cells)";
                    break;
                case 2:
                    ufp.option.GetComponent<Text>().text = ufp.name + " OFF";
                    ufp.option.description = ufp.description + "\n(currently disabled, select to re-enable)";
                    break;
                case 3:
                    ufp.option.GetComponent<Text>().text = ufp.name + " ON";
                    ufp.option.description = ufp.description + "\n(currently enabled, select to temporarily disable)";
                    break;
                default:
                    ufp.option.GetComponent<Text>().text = "[upgrade locked]";
                    ufp.option.description = "You can't buy this upgrade without the corresponding module";
                    break;
            }
        }
    }

    public override string Save()
    {
        // The flags are packed into one number and saved as decimal text.
        return BitfieldUtility.ToBitfield(purchasedUpgrades).ToString();
    }
    

    public override void Load(string saveData)
    {
        // long.Parse throws on non-numeric text. The array length comes from the current
        // purchasedUpgrades, so it must already be set before Load.
        long bitfield = long.Parse(saveData);
        purchasedUpgrades = BitfieldUtility.FromBitfield(bitfield, purchasedUpgrades.Length);
    }
}
