/*
 * Runs the music, ambience, filter and reverb components frame by frame through EngineHost,
 * checking volumes, sample positions, pitch and mixer parameters against timings worked out here.
 * The helpers build the shared pieces: clips from LevelScene, a loop-point music object with
 * several layers, a main camera that trigger boxes can detect, and 4-unit trigger boxes for any
 * component. The expected numbers assume 735 samples pass each frame, which is how 120 frames
 * carry a layer from 0 to 88200. LevelMusicTests makes the same kind of checks against the music
 * that a loaded level already holds.
 */
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MusicTests : EngineTest
{
    /// <summary>
    /// Each layer gets its own GameObject and a clip of the given length, both named after the
    /// layer.
    /// </summary>
    private static AudioSource Source(string name, float seconds)
    {
        AudioSource source = new GameObject(name).AddComponent<AudioSource>();
        source.clip = LevelScene.Clip(name, seconds);
        return source;
    }

    /// <summary>
    /// The loop runs from sample 44100 to 88200, so at 735 samples a frame the end comes after 120
    /// frames. Every layer gets a 3 s clip, so the loop end comes before the clip ends.
    /// </summary>
    private static VerticalMixingLoopPoints Music(GameObject owner, int layers, float fadeTime)
    {
        VerticalMixingLoopPoints music = owner.AddComponent<VerticalMixingLoopPoints>();
        music.startSample = 44100;
        music.endSample = 88200;
        music.fadeTime = fadeTime;
        music.sources = new AudioSource[layers];
        for (int i = 0; i < layers; i++)
        {
            music.sources[i] = Source("layer " + i, 3);
        }
        return music;
    }

    /// <summary>
    /// Unity raises trigger events only when one side of the contact has a Rigidbody. The camera
    /// carries a kinematic one and a 0.5 sphere, so it can enter the boxes without being pushed by
    /// physics.
    /// </summary>
    private static GameObject MainCamera(Vector3 position)
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = position;
        camera.AddComponent<Camera>();
        camera.AddComponent<SphereCollider>().radius = 0.5f;
        camera.AddComponent<Rigidbody>().isKinematic = true;
        return camera;
    }

    /// <summary>
    /// The boxes are 4 units wide. Putting the camera at a zone's centre places it inside, and the
    /// origin, 10 units away, is well outside.
    /// </summary>
    private static T Trigger<T>(Vector3 position) where T : Component
    {
        GameObject zone = new GameObject(typeof(T).Name);
        zone.transform.position = position;
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = Vector3.one * 4;
        return zone.AddComponent<T>();
    }

    /// <summary>
    /// Mix 0 plays only the wind and mix 1 only the drips, so switching mixes crossfades the two
    /// layers against each other.
    /// </summary>
    private static VerticalMixingMultiple Ambience()
    {
        VerticalMixingMultiple ambience = new GameObject("Ambience").AddComponent<VerticalMixingMultiple>();
        ambience.fadeTime = 1;
        ambience.sources = new[] { Source("wind", 5), Source("drips", 5) };
        ambience.mixes = new[]
        {
            new VerticalMixingMultiple.VMMMix { volumes = new[] { 1f, 0f } },
            new VerticalMixingMultiple.VMMMix { volumes = new[] { 0f, 1f } }
        };
        return ambience;
    }

    [Fact]
    public void LoopingMusicJumpsBackToItsLoopStartAndKeepsItsLayersInStep()
    {
        VerticalMixingLoopPoints music = Music(new GameObject("Music"), 3, 1);
        // 120 frames of 735 samples bring the first layer exactly to the loop end at 88200. The
        // next frame must wrap to 44100 and add one more frame's 735.
        EngineHost.Frames(120);
        Assert.Equal(88200, music.sources[0].timeSamples);

        EngineHost.Frame();
        Assert.Equal(44100 + 735, music.sources[0].timeSamples);
        Assert.Equal(music.sources[0].timeSamples, music.sources[1].timeSamples);
        Assert.Equal(music.sources[0].timeSamples, music.sources[2].timeSamples);
        // Layer 0 is audible from the start, and the other layers stay silent while no SetSource
        // call is made.
        Assert.Equal(1f, music.sources[0].volume);
        Assert.Equal(0f, music.sources[2].volume);
    }

    [Fact]
    public void AMusicTriggerEnteredByTheMainCameraFadesTheMusicAndTheAmbienceToItsLayers()
    {
        VerticalMixingLoopPoints music = Music(new GameObject("Music"), 2, 1);
        VerticalMixingMultiple ambience = Ambience();
        VMLPAndAmbienceTrigger trigger = Trigger<VMLPAndAmbienceTrigger>(new Vector3(10, 0, 0));
        trigger.music = music;
        trigger.ambience = ambience;
        trigger.musicIndex = 1;
        trigger.ambienceIndex = 1;
        GameObject marble = new GameObject("Marble");
        marble.tag = "Player";
        marble.AddComponent<SphereCollider>();
        marble.AddComponent<Rigidbody>().isKinematic = true;
        GameObject camera = MainCamera(Vector3.zero);
        EngineHost.Frames(10);

        // The marble has the Player tag, yet the volumes must not change. Only the main camera
        // entering the box sets the layers.
        marble.transform.position = new Vector3(10, 0, 0);
        EngineHost.Frames(10);
        Assert.Equal(1f, music.sources[0].volume);
        Assert.Equal(1f, ambience.sources[0].volume);

        camera.transform.position = new Vector3(10, 0, 0);
        // Half a second into the 1 s fade, the music layer is near 0.5. Both ambience layers are
        // expected near 0.71, equal to each other and above the linear midpoint.
        EngineHost.Frames(31);
        Assert.InRange(music.sources[1].volume, 0.45f, 0.55f);
        Assert.InRange(ambience.sources[0].volume, 0.68f, 0.74f);
        Assert.InRange(ambience.sources[1].volume, 0.68f, 0.74f);
        // Forty more frames take the fade past a full second, leaving only the chosen layer of
        // each group at full volume.
        EngineHost.Frames(40);
        Assert.Equal(new[] { 0f, 1f }, new[] { music.sources[0].volume, music.sources[1].volume });
        Assert.Equal(new[] { 0f, 1f }, new[] { ambience.sources[0].volume, ambience.sources[1].volume });
    }

    [Fact]
    public void SettingTheLayerItFadesToLeavesTheFadeAndTurningBackReversesItMidway()
    {
        VerticalMixingLoopPoints music = Music(new GameObject("Music"), 2, 1);
        EngineHost.Frames(5);
        music.SetSource(1);
        // 31 frames yield only 30 steps of 1/60, so one frame passes after SetSource before the
        // fade starts moving. That puts layer 1 at 0.5.
        EngineHost.Frames(31);
        Assert.Equal(0.5f, music.sources[1].volume, 3);

        // Asking again for the layer already being faded in does not restart the fade: one more
        // frame gives 31/60.
        music.SetSource(1);
        EngineHost.Frame();
        Assert.Equal(31 / 60f, music.sources[1].volume, 3);

        // The reversal also takes hold one frame late. That frame still moves layer 0 from 29/60
        // to 28/60 and layer 1 from 31/60 to 32/60, and the next 60 frames carry the reversal to
        // its end.
        music.SetSource(0);
        EngineHost.Frame();
        Assert.Equal(28 / 60f, music.sources[0].volume, 3);
        Assert.Equal(32 / 60f, music.sources[1].volume, 3);
        EngineHost.Frames(60);
        Assert.Equal(1f, music.sources[0].volume);
        Assert.Equal(0f, music.sources[1].volume);
    }

    [Fact]
    public void AGlobalFadeOutSilencesEveryLayerUntilAFadeInTrigger()
    {
        VerticalMixingLoopPoints music = Music(new GameObject("Music"), 2, 1);
        VMLPGlobalFadeTrigger fadeOut = Trigger<VMLPGlobalFadeTrigger>(new Vector3(10, 0, 0));
        fadeOut.vmlp = music;
        fadeOut.isFadeOut = true;
        // This second box, at x = -10, leaves isFadeOut unset and is the fade-in trigger the
        // camera later returns to.
        Trigger<VMLPGlobalFadeTrigger>(new Vector3(-10, 0, 0)).vmlp = music;
        GameObject camera = MainCamera(Vector3.zero);
        EngineHost.Frames(5);
        music.SetSource(1);

        camera.transform.position = new Vector3(10, 0, 0);
        // The global fade-out runs on top of the half-finished layer fade, so layer 1 is expected
        // between 0.3 and 0.45 rather than near 0.5.
        EngineHost.Frames(31);
        Assert.InRange(music.sources[1].volume, 0.3f, 0.45f);
        EngineHost.Frames(40);
        Assert.Equal(0f, music.sources[0].volume);
        Assert.Equal(0f, music.sources[1].volume);
        // The silenced layers keep advancing together, so their sample positions still match.
        Assert.Equal(music.sources[1].timeSamples, music.sources[0].timeSamples);

        camera.transform.position = new Vector3(-10, 0, 0);
        // Fading back in restores layer 1, the layer chosen before the fade-out, to full volume.
        EngineHost.Frames(70);
        Assert.Equal(1f, music.sources[1].volume);
    }

    [Fact]
    public void ARecordScratchWindsTheSongDownAndCutsToTheNewClipOnTheNextEighthBeat()
    {
        GameObject songObject = new GameObject("Song");
        AudioSource song = songObject.AddComponent<AudioSource>();
        song.clip = LevelScene.Clip("calm", 20);
        RecordScratchLoopPoints music = songObject.AddComponent<RecordScratchLoopPoints>();
        // At 120 bpm a beat lasts 0.5 s. An endSample of 44100 * 16 puts the loop end 16 s in.
        music.bpm = 120;
        music.endSample = 44100 * 16;
        music.clips = new[] { song.clip, LevelScene.Clip("battle", 20) };
        RSLPAndAmbienceTrigger trigger = Trigger<RSLPAndAmbienceTrigger>(new Vector3(10, 0, 0));
        trigger.music = music;
        trigger.ambience = Ambience();
        trigger.musicIndex = 1;
        trigger.ambienceIndex = 1;
        GameObject camera = MainCamera(Vector3.zero);
        EngineHost.Frames(60);

        camera.transform.position = new Vector3(10, 0, 0);
        float lowestPitch = 1;
        int frames = 1;
        // Advances one frame at a time until the source no longer holds clip 0, capped at 300
        // frames, and keeps the lowest pitch seen during the scratch.
        for (; song.clip == music.clips[0] && frames < 300; frames++)
        {
            EngineHost.Frame();
            lowestPitch = Mathf.Min(lowestPitch, song.pitch);
        }
        // Beat 8 at 120 bpm is 4 s in: 180 more frames, the last half second spent scratching
        Assert.InRange(frames, 178, 184);
        Assert.True(lowestPitch < 0.1f);
        // After the cut, pitch is back at 1. The new clip plays from sample 176400, the 4 s mark
        // of the eighth beat, plus one frame's 735.
        Assert.Equal(1f, song.pitch);
        Assert.True(song.isPlaying);
        Assert.Equal(176400 + 735, song.timeSamples);
        // The same trigger also moves the ambience to mix 1, the drips layer.
        Assert.Equal(1f, trigger.ambience.sources[1].volume);

        // The record-scratch component also takes a global fade-out, and 62 frames are expected to
        // bring it to silence.
        music.GlobalFadeOut();
        EngineHost.Frames(62);
        Assert.Equal(0f, song.volume);
    }

    [Fact]
    public void ACutChangesTheClipFromItsStartAndLoopsItAtItsOwnLoopPoints()
    {
        GameObject songObject = new GameObject("Song");
        AudioSource song = songObject.AddComponent<AudioSource>();
        SimpleCuttingLoopPoints cutting = songObject.AddComponent<SimpleCuttingLoopPoints>();
        cutting.clips = new[]
        {
            new SimpleCuttingLoopPoints.LoopPointClip { clip = LevelScene.Clip("first", 5), startSample = 0, endSample = 44100 * 4 },
            new SimpleCuttingLoopPoints.LoopPointClip { clip = LevelScene.Clip("second", 5), startSample = 22050, endSample = 44100 }
        };
        // The first clip loops from 0 to 4 s; the second loops from 22050 to 44100.
        song.clip = cutting.clips[0].clip;
        EngineHost.Frames(30);

        // ChangeClip swaps the clip at once and starts it from sample 0, not from its loop start
        // of 22050.
        cutting.ChangeClip(1);
        Assert.Equal(cutting.clips[1].clip, song.clip);
        Assert.Equal(0, song.timeSamples);
        // 60 frames of 735 samples reach the second clip's loop end at 44100. The next frame wraps
        // to 22050 and adds 735.
        EngineHost.Frames(60);
        Assert.Equal(44100, song.timeSamples);
        EngineHost.Frame();
        Assert.Equal(22050 + 735, song.timeSamples);
        Assert.Equal(1, cutting.GetClipNumber());

        // A plain LoopPoints behaves the same way. 7350 is exactly 10 frames, so the 11th frame
        // wraps the position to 1000 and adds 735.
        AudioSource plain = Source("plain", 5);
        LoopPoints loop = plain.gameObject.AddComponent<LoopPoints>();
        loop.startSample = 1000;
        loop.endSample = 7350;
        EngineHost.Frames(11);
        Assert.Equal(1000 + 735, plain.timeSamples);
    }

    [Fact]
    public void SyncedLayersSlowTheOnesRunningAheadOfTheFirst()
    {
        VerticalMixingSynced synced = new GameObject("Synced").AddComponent<VerticalMixingSynced>();
        synced.musics = new[] { Source("base", 10), Source("ahead", 10) };
        EngineHost.Frame();
        // Pushing layer 1 3000 samples ahead of layer 0 should make the component slow it below
        // pitch 0.995 on the next frame.
        synced.musics[1].timeSamples += 3000;
        EngineHost.Frame();
        Assert.True(synced.musics[1].pitch < 0.995f);
        EngineHost.Frames(60);
        // A second later the lead has shrunk but not closed, so the gap is expected to be between
        // 2000 and 2800 samples.
        int gap = synced.musics[1].timeSamples - synced.musics[0].timeSamples;
        Assert.InRange(gap, 2000, 2800);

        // SetVolume takes effect at once, with no frame run in between.
        synced.SetVolume(1, 0.25f);
        Assert.Equal(0.25f, synced.musics[1].volume);
    }

    [Fact]
    public void TheOrreryMusicFollowsTheCameraBetweenThePlanets()
    {
        GameObject camera = MainCamera(new Vector3(0, 0, 500));
        GameObject musicObject = new GameObject("Orrery Music");
        VerticalMixingLoopPoints music = Music(musicObject, 2, 0.5f);
        // With a 0.5 s fade, 30 frames complete a change, so each 40-frame wait lets the mix
        // settle.
        musicObject.AddComponent<QuickAndDirtyOrreryMusic>();
        EngineHost.Frames(40);
        Assert.Equal(1f, music.sources[0].volume);

        // From this position the orrery component is expected to switch to layer 1.
        camera.transform.position = new Vector3(-375, 50, -600);
        EngineHost.Frames(40);
        Assert.Equal(new[] { 0f, 1f }, new[] { music.sources[0].volume, music.sources[1].volume });

        // Near the origin it is expected to leave layer 1 silent again.
        camera.transform.position = new Vector3(50, 0, 0);
        EngineHost.Frames(40);
        Assert.Equal(0f, music.sources[1].volume);
    }

    [Fact]
    public void TheHorosphereFiltersTheMusicByTheCamerasHeightInTheGeometryAndTheNextLevelResetsThem()
    {
        AudioMixer mixer = new AudioMixer();
        GameObject geometry = new GameObject("Geometry");
        geometry.transform.position = new Vector3(0, 100, 0);
        // The geometry base is at y 100 with scale 2. A camera at 100 + 2 * 384 is therefore 384
        // units up in the geometry's own scale, and 100 + 2 * 96 is 96 units up.
        geometry.transform.localScale = Vector3.one * 2;
        GameObject camera = MainCamera(new Vector3(0, 100 + 2 * 384, 0));
        HorosphereMusic horosphere = new GameObject("Horosphere Music").AddComponent<HorosphereMusic>();
        horosphere.geometryBase = geometry.transform;
        horosphere.mixer = mixer;
        EngineHost.Frame();
        mixer.GetFloat("MusicHighPassFreq", out float high);
        mixer.GetFloat("MusicLowPassFreq", out float low);
        mixer.GetFloat("MusicHighPassEnable", out float enable);
        // At height 384 the high-pass is at 1000 with its enable at 0, and the low-pass is open at
        // 22000.
        Assert.Equal((1000f, 22000f, 0f), (high, low, enable));

        camera.transform.position = new Vector3(0, 100 + 2 * 96, 0);
        EngineHost.Frame();
        mixer.GetFloat("MusicHighPassFreq", out high);
        mixer.GetFloat("MusicLowPassFreq", out low);
        // At height 96 the high-pass drops to 1 and the low-pass narrows to 2200.
        Assert.Equal(1f, high);
        Assert.Equal(2200f, low, 1);

        // With the horosphere destroyed, the values read afterwards come from AutoMusicReset
        // alone: high-pass 10, low-pass 22000, enable -80.
        Object.Destroy(horosphere.gameObject);
        EngineHost.Frame();
        new GameObject("Music Reset").AddComponent<AutoMusicReset>().mixer = mixer;
        EngineHost.Frame();
        mixer.GetFloat("MusicHighPassFreq", out high);
        mixer.GetFloat("MusicLowPassFreq", out low);
        mixer.GetFloat("MusicHighPassEnable", out enable);
        Assert.Equal((10f, 22000f, -80f), (high, low, enable));
    }

    [Fact]
    public void TheSkyDomeTimerFollowsTheMusicAndDropsWhenItStops()
    {
        SkyDomeMusicSync sync = new GameObject("Sky Dome Sync").AddComponent<SkyDomeMusicSync>();
        sync.music = Source("music", 10);
        sync.skydome = new GameObject("Sky Dome").AddComponent<MeshRenderer>();
        sync.skydome.sharedMaterial = LevelScene.Blank("Sky");
        // After 61 frames the timer is expected to equal 44100 samples divided by the constant;
        // only that ratio is checked.
        EngineHost.Frames(61);
        Assert.Equal(44100 / 6963.1577f, sync.skydome.material.GetFloat("_Timer"), 3);

        // Once the music stops, the timer drops to -10 on the next frame.
        sync.music.Stop();
        EngineHost.Frame();
        Assert.Equal(-10f, sync.skydome.material.GetFloat("_Timer"));
    }

    [Fact]
    public void ReverbZonesSetTheMixerInsideAndTheStartingReverbTakesOverOutside()
    {
        AudioMixer mixer = new AudioMixer();
        ReverbSetting outside = ScriptableObject.CreateInstance<ReverbSetting>();
        outside.reverbLevel = -2000;
        outside.reverbDecay = 1;
        ReverbSetting cave = ScriptableObject.CreateInstance<ReverbSetting>();
        cave.reverbLevel = 0;
        cave.reverbDecay = 6;
        StartingReverb starting = new GameObject("Starting Reverb").AddComponent<StartingReverb>();
        starting.mixer = mixer;
        starting.reverb = outside;
        starting.detectOutside = true;
        ReverbTrigger zone = Trigger<ReverbTrigger>(new Vector3(10, 0, 0));
        zone.mixer = mixer;
        zone.reverb = cave;
        zone.mainController = starting;
        GameObject camera = MainCamera(Vector3.zero);
        // A single frame is enough for the starting reverb to write the outside values to the
        // mixer.
        EngineHost.Frame();
        mixer.GetFloat("ReverbLevel", out float level);
        mixer.GetFloat("ReverbDecay", out float decay);
        Assert.Equal((-2000f, 1f), (level, decay));

        // Inside the zone the mixer takes the cave's level 0 and decay 6.
        camera.transform.position = new Vector3(10, 0, 0);
        EngineHost.Frames(60);
        mixer.GetFloat("ReverbLevel", out level);
        mixer.GetFloat("ReverbDecay", out decay);
        Assert.Equal((0f, 6f), (level, decay));

        // With detectOutside on, leaving the zone returns the level to the outside value of -2000
        // within 10 frames.
        camera.transform.position = Vector3.zero;
        EngineHost.Frames(10);
        mixer.GetFloat("ReverbLevel", out level);
        Assert.Equal(-2000f, level);

        // With detectOutside off, two frames inside set the cave values. Leaving then keeps the
        // cave's decay of 6.
        starting.detectOutside = false;
        camera.transform.position = new Vector3(10, 0, 0);
        EngineHost.Frames(2);
        camera.transform.position = Vector3.zero;
        EngineHost.Frames(30);
        mixer.GetFloat("ReverbDecay", out decay);
        Assert.Equal(6f, decay);
    }
}

public class LevelMusicTests : LevelTest
{
    [Fact]
    public void TheLevelMusicRisesWithTheMarblesSpeedButNotWithAJumpOfPosition()
    {
        VerticalMixingLoopPoints music = Object.FindObjectOfType<VerticalMixingLoopPoints>();
        // One jump in the first half second of a sampled pair, one in the second half of the next
        body.position = new Vector3(0, 0.2f, 60);
        // The body sits 60 units away for 90 frames and then jumps back. These jumps alone must
        // leave layer 0 at full volume.
        EngineHost.Frames(90);
        body.position = new Vector3(0, 0.2f, 0);
        EngineHost.Frames(120);
        Assert.Equal(1f, music.sources[0].volume);

        // Holding w for 240 frames builds enough speed to lift layer 1 above half, while layer 2
        // stays silent.
        Press(240, "w");
        Assert.True(music.sources[1].volume > 0.5f);
        Assert.Equal(0f, music.sources[2].volume);

        // With the body stopped, 420 frames let the music settle back to layer 0 alone.
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        EngineHost.Frames(420);
        Assert.Equal(1f, music.sources[0].volume);
    }
}
