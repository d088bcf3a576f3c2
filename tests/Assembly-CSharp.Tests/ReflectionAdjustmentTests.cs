/*
 * Checks menu options that read and write fields, either by reflection or through events, using a
 * FunFields component as their target. OpenFunPage builds a pause-menu page with five options and
 * registers it under the name fun. It then opens the page the way a level object would, outside
 * the pause. The first test steps each option with the d and a keys and checks both the shown text
 * and the field. The second test calls AdjustLeft and AdjustRight directly on a bounded option and
 * checks the error logged for a component that cannot be found.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ReflectionAdjustmentTests : SettingsTest
{
    /// <summary>
    /// Set inside each Build callback and read by the asserts that follow it.
    /// </summary>
    private FunFields fun;

    //A page of the pause menu that edits FunFields, opened as a level object opens a menu outside the pause
    private void OpenFunPage()
    {
        // staticBool is static, so it is reset here; otherwise an earlier test could change the
        // toggle's starting 0.
        FunFields.staticBool = false;
        EngineHost.Build(() =>
        {
            fun = new GameObject("Fun").AddComponent<FunFields>();
            PauseMenu pauseMenu = Object.FindObjectOfType<OverlayCamera>().pauseMenu;
            Menu page = LevelScene.NewMenu(pauseMenu, "fun");
            // otherMenus is an array, so it is copied into a list, extended with the fun page and
            // written back.
            List<PauseMenu.OtherMenu> others = new List<PauseMenu.OtherMenu>(pauseMenu.otherMenus);
            others.Add(new PauseMenu.OtherMenu { menuName = "fun", menu = page });
            pauseMenu.otherMenus = others.ToArray();

            ReflectionAdjustment level = LevelScene.Option(page, "level", "", null).gameObject.AddComponent<ReflectionAdjustment>();
            level.referenceObject = fun.gameObject;
            level.componentName = "FunFields";
            level.fieldName = "instanceInt";
            level.hasMinimum = level.hasMaximum = true;
            // With a maximum of 2 and one name per value, a right step from LotsOfFun wraps to
            // NoFun, and a left step from NoFun wraps back to LotsOfFun.
            level.maximumValue = 2;
            level.valueNames = new[] { "NoFun", "SomeFun", "LotsOfFun" };

            ReflectionAdjustment toggle = LevelScene.Option(page, "toggle", "", null).gameObject.AddComponent<ReflectionAdjustment>();
            // Found by type name instead of on an object, so this option edits the static field;
            // as a Bool it shows 0 or 1.
            toggle.componentIsGlobalType = true;
            toggle.componentName = "FunFields";
            toggle.fieldName = "staticBool";
            toggle.numericType = ReflectionAdjustment.NumericType.Bool;

            EventReflectionAdjustment amount = LevelScene.Option(page, "amount", "", null).gameObject.AddComponent<EventReflectionAdjustment>();
            // The target is supplied by the event, which writes it into OneMessage.objValue.
            amount.getObjectEvent.AddListener(() => OneMessage.objValue = fun);
            amount.fieldName = "instanceFloat";
            amount.numericType = EventReflectionAdjustment.NumericType.Float;
            // One step of 0.375 shows 0.38, and a second gives 0.75. A third would reach 1.125,
            // past the maximum of 1, so the test expects 0.75 to stay in place.
            amount.increment = 0.375f;
            amount.hasMaximum = true;
            amount.maximumValue = 1;

            EventAdjustment answer = LevelScene.Option(page, "answer", "", null).gameObject.AddComponent<EventAdjustment>();
            answer.rightEvent.AddListener(() => fun.instanceBool = true);
            answer.leftEvent.AddListener(() => fun.instanceBool = false);
            // Left and right set the bool, and valueEvent reports it through OneMessage.value as
            // yes or no.
            answer.valueEvent.AddListener(() => OneMessage.value = fun.instanceBool ? "yes" : "no");

            LevelScene.Option(page, "count", "", null).gameObject.AddComponent<TestAdjustment>();
            // page.options is filled only after every option exists, inactive ones included.
            page.options = page.GetComponentsInChildren<MenuOption>(true);
        });
        Object.FindObjectOfType<OverlayCamera>().MenuOutsidePause("fun");
        // Two frames let the opened page set itself up before the first key is tapped.
        EngineHost.Frames(2);
    }

    [Fact]
    public void ReflectedFieldsStepWrapAndFlipAndEventsReadOneMessage()
    {
        OpenFunPage();
        Assert.Equal("NoFun", Value());
        Tap("d");
        Tap("d");
        Assert.Equal("LotsOfFun", Value());
        Assert.Equal(2, fun.instanceInt);
        Tap("d");
        Assert.Equal("NoFun", Value());
        Tap("a");
        Assert.Equal("LotsOfFun", Value());

        // The toggle flips with each right tap, shown as 0 and then 1.
        Select("toggle");
        Assert.Equal("0", Value());
        Tap("d");
        Assert.True(FunFields.staticBool);
        Assert.Equal("1", Value());
        Tap("d");
        Assert.False(FunFields.staticBool);

        Select("amount");
        Tap("d");
        Assert.Equal("0.38", Value());
        Tap("d");
        Tap("d");
        Assert.Equal(0.75f, fun.instanceFloat);

        Select("answer");
        Assert.Equal("no", Value());
        Tap("d");
        Assert.Equal("yes", Value());
        Tap("a");
        Assert.Equal("no", Value());

        // Two left taps on this option show -2.
        Select("count");
        Tap("a");
        Tap("a");
        Assert.Equal("-2", Value());
    }

    [Fact]
    public void IntsBelowAMinimumWithoutMaximumStepBackAndAMissingComponentIsReported()
    {
        ReflectionAdjustment bounded = null, missing = null;
        EngineHost.Build(() =>
        {
            fun = new GameObject("Fun").AddComponent<FunFields>();
            fun.instanceInt = 1;
            // With a minimum of 1 and no maximum, a left step from 1 keeps 1 and a right step
            // gives 2.
            bounded = fun.gameObject.AddComponent<ReflectionAdjustment>();
            bounded.referenceObject = fun.gameObject;
            bounded.componentName = "FunFields";
            bounded.fieldName = "instanceInt";
            bounded.hasMinimum = true;
            bounded.minimumValue = 1;
            // This option names a component the Fun object lacks; after one frame the log must
            // hold the reflection error for it.
            missing = new GameObject("Missing").AddComponent<ReflectionAdjustment>();
            missing.referenceObject = fun.gameObject;
            missing.componentName = "NoSuchComponent";
        });
        EngineHost.Frame();
        bounded.AdjustLeft();
        Assert.Equal(1, fun.instanceInt);
        bounded.AdjustRight();
        Assert.Equal("2", bounded.GetCurrentValue());
        Assert.Contains("Reflection error: component could not be found!", EngineHost.log);
    }
}
