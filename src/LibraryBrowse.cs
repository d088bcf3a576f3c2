/*
 * Runs a projector that shows text slides while the marble is docked in it. StartProjecting snaps
 * the marble in place and takes its camera and controls. Update then lets the player page through
 * slides, spend Ion Cells to unlock them, and watch the cone and canvas flicker on. Slides come
 * from a JSON file in streaming assets, and per-slide unlock flags persist through Save and Load
 * as a digit string. StopProjecting returns control, pops the marble upward and starts a
 * half-second cooldown that blocks immediate re-entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public class LibraryBrowse : Saveable
{
    [Serializable]
    public class LibrarySlide
    {
        public string title;
        public string body;
    }

    [Serializable]
    public class LibrarySlideList
    {
        public LibrarySlide[] slides;
    }

    public Transform marbleSnap;
    public Transform cage;
    public Transform cameraPos;
    public Renderer coneRenderer;
    public GameObject canvas;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI bodyText;

    public AudioSource onoffSound;
    public AudioSource humSound;

    private bool projecting = false;

    private MarbleControl marble;

    private float projectTimer;

    private float appearT;
    
    private List<LibrarySlide> slides;
    private List<bool> unlocked;
    private int slideIndex = 0;
    private bool controllable = false;

    /// <summary>
    /// Every slide costs this many Ion Cells.
    /// </summary>
    private int price = 123;
    
    public void LoadSlides()
    {
        string jsonData = File.ReadAllText(
            Path.Combine(Application.streamingAssetsPath, "libraryslides.json")
        );

        // The JSON needs a top-level "slides" array of objects with title and body fields, which
        // JsonUtility matches by name.
        LibrarySlideList list = JsonUtility.FromJson<LibrarySlideList>(jsonData);
        slides.AddRange(list.slides);
    }

    private void Start()
    {
        slides = new List<LibrarySlide>();
        LoadSlides();

        // Load may already have filled the flags. Existing entries are kept and only missing ones
        // are appended as locked, so a save with fewer flags than slides still lines up by index.
        if (unlocked == null)
        {
            unlocked = new List<bool>();
        }
        for (int i = unlocked.Count; i < slides.Count; i++)
        {
            unlocked.Add(false);
        }

        slideIndex = 0;
    }

    private void AddSlide(string title, string body)
    {
        LibrarySlide ls = new LibrarySlide();
        ls.title = title;
        ls.body = body;
        slides.Add(ls);
    }
    
    void UpdateCurrentSlide()
    {
        // Titles always show in lowercase, and locked slides show the price prompt instead of the
        // body. At least one slide is required.
        titleText.text = slides[slideIndex].title.ToLower();
        if (unlocked[slideIndex])
        {
            bodyText.text = slides[slideIndex].body;
        }
        else
        {
            bodyText.text = "Press [bind] to unlock this slide for " + price + " Ion Cells.";
        }
    }

    // Update is called once per frame
    void Update()
    {
        // select library slide
        if (controllable)
        {
            if (InputSystem.GetControlPressed("Horizontal"))
            {
                // Paging wraps: past the last slide goes to 0, and before 0 goes to the last.
                slideIndex++;
                if (slideIndex >= slides.Count)
                    slideIndex = 0;
                UpdateCurrentSlide();
            }

            if (InputSystem.GetControlPressedNeg("Horizontal"))
            {
                slideIndex--;
                if (slideIndex < 0)
                    slideIndex = slides.Count - 1;
                UpdateCurrentSlide();
            }

            if (InputSystem.GetControlPressed("Cross"))
            { 
                // Nothing happens if the slide is already unlocked or the cells are insufficient.
                if (!unlocked[slideIndex] && IonInventory.CanSpend(price))
                {
                    IonInventory.Spend(price);
                    unlocked[slideIndex] = true;
                    UpdateCurrentSlide();
                }
            }
        }
        
        // appearT grows at 2 per second while projecting and is held to 0..0.5. The checks below
        // show the display for 0.05–0.1 and 0.25–0.3, then keep it on after 0.45, about 0.23 s in.
        // Leaving projection resets appearT to 0, hiding everything.
        appearT = Mathf.Clamp(appearT, 0, 0.5f);

        bool appeared = false;
        if (appearT > 0.05f && appearT < 0.1f)
        {
            appeared = true;
        }
        if (appearT > 0.25f && appearT < 0.3f)
        {
            appeared = true;
        }
        if (appearT > 0.45f)
        {
            appeared = true;
        }
                    
        coneRenderer.enabled = appeared;
        canvas.SetActive(appeared);

        // The cooldown counts down every frame, and StartProjecting ignores calls until it reaches
        // zero.
        projectTimer -= Time.deltaTime;
        if (projecting)
        {
            appearT += Time.deltaTime * 2;
            
            if (InputSystem.GetControlPressed("Pause"))
            {
                StopProjecting();
            }

            // The marble is held at the snap point every frame while projecting.
            marble.transform.position = marbleSnap.position;
        }
        else
        {
            appearT = 0;
        }
    }

    public void StartProjecting(MarbleControl theMarble)
    {
        // Collisions can call this repeatedly. Sounds play only on the transition into projecting,
        // while the state setup is reapplied on each call.
        if (projectTimer <= 0)
        {
            if (!projecting)
            {
                this.GetComponent<AudioSource>().Play();
                onoffSound.Play();
                if (!humSound.isPlaying)
                {
                    humSound.Play();
                }
            }
            
            projecting = true;
            marble = theMarble;
            marble.camera.EnableOverride(cameraPos);
            marble.camera.SetSpeedMod(2);
            marble.DisableControls();
            // The Player tag is cleared while docked and restored in StopProjecting.
            marble.tag = "Untagged";
            OverlayCamera.gamePauseEnabled = false;
            controllable = true;

            UpdateCurrentSlide();
        }

    }

    public void StopProjecting()
    {
        if (!projecting) return;
        this.GetComponent<AudioSource>().Play();
        onoffSound.Play();
        if (humSound.isPlaying)
        {
            humSound.Stop();
        }
        
        projecting = false;
        // The impulse lifts the marble off the projector, and the 0.5 s cooldown keeps a landing
        // collision from restarting the projection.
        marble.GetComponent<Rigidbody>().AddForce(7.5f * Vector3.up, ForceMode.Impulse);
        projectTimer = 0.5f;

        marble.camera.DisableOverride();
        marble.EnableControls();
        marble.tag = "Player";
        OverlayCamera.gamePauseEnabled = true;
        controllable = false;
    }

    public override string Save()
    {
        // Each flag becomes one character, so [true, false, true] becomes "101".
        string s = "";
        foreach (bool unlock in unlocked)
        {
            s += unlock ? "1" : "0";
        }

        return s;
    }

    public override void Load(string saveData)
    {
        if (unlocked == null)
        {
            unlocked = new List<bool>();
        }
        
        unlocked.Clear();
        foreach(char c in saveData)
        {
            // Any character other than '0' counts as unlocked.
            unlocked.Add(c != '0');
        }
    }
}
