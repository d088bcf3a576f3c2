/*
 * Exercises the marble's power modules by handing one module to the marble, driving it with held
 * mouse or keyboard keys through EngineHost, and inspecting the bullets, joints, meshes and
 * materials left in the scene. Helpers build plain or surfaced boxes, put a module into slot 0,
 * fire a standard aim-then-shoot press and find spawned bullets by their clone name. Timing checks
 * read 12 frames as 0.2 seconds and 30 frames as half a second.
 */
using UnityEngine;
using Xunit;

public class PowerTests : LevelTest
{
    /// <summary>
    /// Found by a scene search on every access, so it follows whatever ModuleLists the current
    /// scene holds.
    /// </summary>
    private static ModuleLists lists { get { return Object.FindObjectOfType<ModuleLists>(); } }

    /// <summary>A solid box; with a surface whose flags say what sticks to it.</summary>
    private static GameObject Box(string name, Vector3 position, Vector3 size, SonicMaterial material = null)
    {
        GameObject box = ModuleTests.Part(name, null, position);
        box.AddComponent<BoxCollider>().size = size;
        box.AddComponent<MeshRenderer>().sharedMaterial = LevelScene.Blank(name);
        // Without a material no SonicSurface is added, so the box carries no surface flags.
        if (material != null)
        {
            box.AddComponent<SonicSurface>().material = material;
        }
        return box;
    }

    private void Equip(string module)
    {
        ModuleLists.GiveModule(module);
        // The module is given first and then placed in slot 0, the slot the mouse buttons drive in
        // these tests; glue in slot 1 is driven by left ctrl instead.
        lists.SetModule(0, ModuleLists.GetModuleFromName(module).Value);
    }

    //Aims with the alt control (mouse 1), fires with Triangle (mouse 0)
    private static void Shoot()
    {
        EngineHost.Hold("mouse 1");
        EngineHost.Frames(3);
        EngineHost.Hold("mouse 1", "mouse 0");
        EngineHost.Frames(2);
        // The empty Hold ends the press, so later frames run with no keys down.
        EngineHost.Hold();
    }

    private static GameObject Bullet(string name)
    {
        // Unity names instantiated copies with a "(Clone)" suffix, and Find returns null when no
        // such active object exists.
        return GameObject.Find(name + "(Clone)");
    }

    [Fact]
    public void AShotBulletFliesUnderTheGravityOfTheZoneItEnters()
    {
        Equip("shoot");
        GameObject zone = ModuleTests.Part("Sideways Gravity", null, new Vector3(0, 8, 0));
        zone.layer = 9;
        // The 40 by 10 by 40 box centred at y 8 spans y 3 to 13, so (0,5,0) lies inside it and
        // (0,1,0) outside, which the next two asserts check.
        zone.AddComponent<BoxCollider>().size = new Vector3(40, 10, 40);
        zone.GetComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<GravityTrigger>().gravityDirection = Vector3.right;
        Assert.Equal(new Vector3(9.81f, 0, 0), GravityTrigger.GetGravityAtPoint(new Vector3(0, 5, 0)));
        Assert.Equal(Physics.gravity, GravityTrigger.GetGravityAtPoint(new Vector3(0, 1, 0)));

        EngineHost.Hold("mouse 1");
        EngineHost.Frames(3);
        ShootPower shoot = marble.GetComponent<ShootPower>();
        //The aim dots bend the way the zone pulls
        Assert.Contains(Object.FindObjectsOfType<MeshRenderer>(), r => r.name == "Aim Dot(Clone)" && r.transform.position.x > 1);
        EngineHost.Hold("mouse 1", "mouse 0");
        EngineHost.Frames(2);
        EngineHost.Hold();
        Rigidbody bullet = Bullet("Bullet").GetComponent<Rigidbody>();
        Assert.Single(shoot.gunSource.oneShots);
        EngineHost.Frames(10);
        Assert.True(bullet.position.y > 3 && bullet.velocity.y > 20);
        Vector3 before = bullet.velocity;
        EngineHost.Frames(12);
        // The 12 frames are read as 0.2 s. In that time the zone adds 9.81 x 0.2, about 1.96, to
        // the sideways speed while the vertical speed holds, so the zone's pull replaces the
        // normal one.
        Assert.Equal(9.81f * 0.2f, bullet.velocity.x - before.x, 1);
        Assert.Equal(0f, bullet.velocity.y - before.y, 1);
        // Only the bullet entered the zone, so the marble keeps its downward gravity.
        Assert.Equal(Vector3.down, marble.gravityDirection);

        EngineHost.Frames(240);
        // Unity's overloaded == reports a destroyed object as null, which Assert.Null would not,
        // so this shows the bullet has been destroyed.
        Assert.True(bullet == null);
    }

    [Fact]
    public void ATeleportBulletMovesTheMarbleWhereItHits()
    {
        Equip("teleport");
        // The ceiling's lower face is at 17 - 2 = 15, so the marble should land just below it.
        Box("Ceiling", new Vector3(0, 17, 0), new Vector3(20, 4, 20));
        GameObject lightning = marble.teleLightning.gameObject;
        Shoot();
        GameObject bullet = Bullet("Teleport Bullet");
        Assert.NotNull(bullet);
        EngineHost.Frames(10);
        Assert.True(bullet.GetComponent<TeleportBullet>().cage.localScale.x > 0);
        // Steps one frame at a time, for at most 40 frames, until the bullet is destroyed on
        // impact.
        for (int i = 0; i < 40 && bullet != null; i++)
        {
            EngineHost.Frame();
        }
        Assert.True(bullet == null);
        Assert.True(body.position.y > 14.5f && body.position.y < 15f, "moved to " + body.position);
        Assert.True(lightning.activeSelf);
        EngineHost.Frames(30);
        Assert.False(lightning.activeSelf);
    }

    [Fact]
    public void ABurningBulletDissolvesWickerUntilItLetsThingsThrough()
    {
        Equip("shoot");
        GameObject wicker = Box("Wicker", new Vector3(0, 4, 0), new Vector3(6, 1, 6));
        WickerDissolve dissolve = wicker.AddComponent<WickerDissolve>();
        // Renderer.material returns this renderer's own instance, which the asserts then poll as
        // the burn advances.
        Material material = wicker.GetComponent<Renderer>().material;
        Shoot();
        EngineHost.Frames(20);
        Assert.True(material.GetFloat("_FireOffset") > 0);
        Assert.NotEqual(Vector2.zero, material.GetTextureOffset("_Mask"));
        Assert.True(wicker.GetComponent<Collider>().enabled);
        // Roughly 195 frames after the shot the wicker's collider turns off and lets things
        // through.
        EngineHost.Frames(175);
        Assert.False(wicker.GetComponent<Collider>().enabled);
        EngineHost.Frames(120);
        Assert.Equal(1f, material.GetFloat("_FireOffset"));
    }

    [Fact]
    public void TheGrappleLinksTheMarbleToTheSurfaceItHitsUntilReleased()
    {
        Equip("grapple");
        SonicMaterial grip = LevelScene.Surface("Grip");
        grip.allowsGrapple = true;
        // The Grip surface allows grapple, and the box's lower face sits at y 6.
        Box("Ceiling", new Vector3(0, 8, 0), new Vector3(20, 4, 20), grip);
        GrapplePower grapple = marble.GetComponent<GrapplePower>();
        EngineHost.Hold("mouse 1");
        EngineHost.Frames(3);
        EngineHost.Hold("mouse 1", "mouse 0");
        EngineHost.Frames(4);
        Assert.True(grapple.IsGrappling());
        Assert.Null(Bullet("Grapple Bullet"));
        CharacterJoint[] joints = Object.FindObjectsOfType<CharacterJoint>();
        // Seven joints give a chain mesh of 4 x 13 = 52 vertices, which matches the 4 x (2 x (7 -
        // 1) + 1) rule applied to the replacement chain below.
        Assert.Equal(7, joints.Length);
        GameObject pivot = Bullet("Grapple Pivot");
        Assert.Equal("Ceiling", pivot.transform.parent.name);
        // One joint ties the chain to the marble's body with a 15-degree swing limit.
        Assert.Contains(joints, j => j.connectedBody == body && j.swing1Limit.limit == 15f);
        Assert.NotNull(pivot.GetComponent<CharacterJoint>().connectedBody);
        Assert.True(grapple.chain.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(4 * 13, grapple.chain.mesh.vertices.Length);

        //A second shot landing while hanging replaces the chain
        Fire(Box("Hook", new Vector3(3, 4, 0), Vector3.one, grip));
        // The first pivot is destroyed when the second shot builds the new chain.
        Assert.True(pivot == null);
        joints = Object.FindObjectsOfType<CharacterJoint>();
        Assert.Equal(4 * (2 * (joints.Length - 1) + 1), grapple.chain.mesh.vertices.Length);

        EngineHost.Hold("mouse 0");
        EngineHost.Frames(3);
        Assert.False(grapple.IsGrappling());
        Assert.Empty(Object.FindObjectsOfType<CharacterJoint>());
        Assert.False(grapple.chain.GetComponent<MeshRenderer>().enabled);
    }

    /// <summary>A grapple bullet fired at the target from just below it.</summary>
    private void Fire(GameObject target)
    {
        // The bullet is spawned by hand rather than through Shoot, so it can start one unit under
        // the target and fly straight at it at 20 units per second.
        GameObject bullet = Object.Instantiate(marble.GetComponent<ShootPower>().bulletPrefab2);
        bullet.transform.position = target.transform.position + Vector3.down;
        bullet.GetComponent<Rigidbody>().velocity = Vector3.up * 20;
        bullet.GetComponent<GrappleBullet>().gp = marble.GetComponent<GrapplePower>();
        // Five frames give it time to reach the target and latch, after which the grapple must be
        // active.
        EngineHost.Frames(5);
        Assert.True(marble.GetComponent<GrapplePower>().IsGrappling());
    }

    [Fact]
    public void TheGrappleMakesAGrabbedBodyRealAndRidesAConveyor()
    {
        GrapplePower grapple = marble.GetComponent<GrapplePower>();
        SonicMaterial grip = LevelScene.Surface("Grip");
        grip.allowsGrapple = true;
        GameObject crate = Box("Crate", new Vector3(0, 5, 3), Vector3.one, grip);
        // The crate is kinematic until grabbed; the next asserts check that grabbing clears that
        // flag and adds a FixedJoint connected to the crate.
        crate.AddComponent<Rigidbody>().isKinematic = true;
        crate.AddComponent<BecomesRealWhenGrabbed>();
        GameObject belt = Box("Belt", new Vector3(0, 5, -3), Vector3.one, grip);
        belt.AddComponent<Conveyor>().beltVelocity = Vector3.right;

        Equip("grapple");
        EngineHost.Hold("mouse 1");
        Fire(crate);
        Assert.False(crate.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(crate.GetComponent<Rigidbody>(), Object.FindObjectOfType<FixedJoint>().connectedBody);
        // Releasing every key ends the grapple within two frames.
        EngineHost.Hold();
        EngineHost.Frames(2);
        Assert.False(grapple.IsGrappling());

        EngineHost.Hold("mouse 1");
        Fire(belt);
        Transform pivot = belt.GetComponentInChildren<CharacterJoint>().transform;
        float x = pivot.position.x;
        EngineHost.Frames(30);
        // The belt moves right at 1 unit per second, so after 30 frames, half a second, the pivot
        // sits 0.5 further along.
        Assert.Equal(x + 0.5f, pivot.position.x, 1);
    }

    [Fact]
    public void GlueHoldsTheMarbleOnAGlueSurfaceAndDribbles()
    {
        lists.SetModule(1, ModuleLists.GetModuleFromName("glue").Value);
        SonicMaterial sticky = LevelScene.Surface("Sticky");
        sticky.allowsGlue = true;
        // The sticky wall's face is at x 0.5 and the plain wall's at x -0.5, and the marble is
        // placed 0.2 from each.
        Box("Sticky Wall", new Vector3(1, 5, 0), new Vector3(1, 10, 10), sticky);
        Box("Plain Wall", new Vector3(-1, 5, 20), new Vector3(1, 10, 10), LevelScene.Surface("Plain"));
        GlueDribble dribble = marble.GetComponent<GlueDribble>();
        GlueMeter meter = Object.FindObjectOfType<GlueMeter>();

        body.position = new Vector3(0.3f, 4, 0);
        EngineHost.Hold("left ctrl");
        EngineHost.Frames(30);
        Assert.True(marble.IsGluey());
        Assert.True(body.position.y > 3.3f, "held on the wall at " + body.position);
        Assert.Equal(0.3f, body.position.x, 1);
        Assert.True(dribble.dripParticles.isPlaying);
        Assert.True(dribble.effectPlane.enabled);
        Assert.Contains(dribble.glueMaterial.GetVectorArray("_GlueBall"), ball => ball.w > 0 && Mathf.Abs(ball.x - 0.5f) < 0.1f);
        Assert.True(meter.GetComponent<Renderer>().material.color.a > 0.5f);

        body.position = new Vector3(-0.3f, 4, 20);
        body.velocity = Vector3.zero;
        EngineHost.Frames(30);
        // With glue still held, the wall without the glue flag cannot hold the marble, and it
        // slides down.
        Assert.True(body.position.y < 2.5f, "slid down the plain wall to " + body.position);
        EngineHost.Hold();

        GlueDynamicMesh dish = null;
        EngineHost.Build(() =>
        {
            GameObject dishObject = ModuleTests.Part("Glue Dish");
            dish = dishObject.AddComponent<GlueDynamicMesh>();
            dish.glueFilter = dishObject.AddComponent<MeshFilter>();
            dish.dishes = new System.Collections.Generic.List<GlueDynamicMesh.GlueDish>
            {
                new GlueDynamicMesh.GlueDish { position = new Vector3(0, 1, 0), normal = Vector3.up, radius = 0.5f }
            };
        });
        EngineHost.Frame();
        Vector3[] vertices = dish.glueFilter.mesh.vertices;
        Assert.NotEmpty(vertices);
        // Every vertex stays within 1.2 of the centre of a dish of radius 0.5.
        Assert.All(vertices, v => Assert.True((v - new Vector3(0, 1, 0)).magnitude < 1.2f));
    }
}
