/*
 * Tests the older board controllers on a board built from scratch: a tilted camera, a board
 * without gravity carrying a leg spot collider, and a marker prefab that the controller clones
 * where a finger lands on the spot. Markers are counted by clone name, to see which feet a
 * controller keeps after fingers lift or move.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The older board controllers, which no scene uses, on a bare board whose foot spot fills the
/// camera's lower half: screen y 200 lands near the camera, 300 farther, 790 above the horizon.</summary>
public class OlderControllerTests
{
    /// <summary>
    /// dynamic lets one setup assign cam, the camera offsets and touchPref on whichever controller
    /// T is.
    /// </summary>
    static dynamic Board<T>() where T : MonoBehaviour
    {
        World.Start(World.EmptyScene);
        var camera = new GameObject("MainCamera", typeof(Camera));
        camera.tag = "MainCamera";
        // The camera sits 3 up and 4 back, pitched down 25 degrees, and the offsets given to the
        // script match that position.
        camera.transform.position = new Vector3(0, 3, -4);
        camera.transform.rotation = Quaternion.Euler(25, 0, 0);
        var board = new GameObject("Board", typeof(Rigidbody), typeof(FixedJoint));
        board.GetComponent<Rigidbody>().useGravity = false;
        var spot = new GameObject("Spot", typeof(BoxCollider));
        spot.tag = "PlaceForLeg";
        spot.transform.parent = board.transform;
        // The spot's top face lies at y 0 and covers 4 across and 10 deep.
        spot.GetComponent<BoxCollider>().center = new Vector3(0, -0.1f, 0);
        spot.GetComponent<BoxCollider>().size = new Vector3(4, 0.2f, 10);
        var marker = new GameObject("Marker", typeof(BoxCollider));
        marker.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
        dynamic script = board.AddComponent<T>();
        script.cam = camera.transform;
        script.yCamOffset = 3;
        script.zCamOffset = -4;
        script.touchPref = EngineHost.MakePrefab(marker);
        return script;
    }

    static int Markers() { return EngineHost.SceneObjects.Count(go => go.name == "Marker(Clone)"); }

    static void TwoFeet()
    {
        // Screen y 300 lands farther along the spot and 200 near the camera, so touch 2 is the
        // near foot.
        Input.SetTouch(1, new Vector2(240, 300));
        Input.SetTouch(2, new Vector2(240, 200));
        World.Frames(2);
        Assert.Equal(2, Markers());
    }

    [Fact]
    public void SkateScript1SeesEveryLiftOfAFrameAlsoOneWithoutAPhysicsStep()
    {
        Board<SkateScript1>();
        TwoFeet();
        Input.LiftTouch(1);
        Input.LiftTouch(2);
        World.Frames(2);
        Assert.Equal(0, Markers());
        Input.SetTouch(3, new Vector2(240, 300));
        World.Frames(2);
        // With time stopped, a frame runs without a physics step, and lifting touch 3 in it must
        // still remove its marker.
        Time.timeScale = 0;
        Input.LiftTouch(3);
        World.Frames(1);
        Time.timeScale = 1;
        World.Frames(2);
        Assert.Equal(0, Markers());
    }

    [Fact]
    public void SkateScript2LeavesTheCameraWhereItIsWhenTheNearFootsFingerPointsAboveTheHorizon()
    {
        var skate = Board<SkateScript2>();
        // Autospeed is off, and the joint and the model are filled in for the controller to use.
        skate.skate_autospeed = 0;
        skate.HumanBodyJoint = skate.GetComponent<FixedJoint>();
        skate.skateModel = new GameObject("Model", typeof(Animation));
        TwoFeet();
        // Moving the near foot's finger above the horizon must leave dopCamOffset at zero.
        Input.SetTouch(2, new Vector2(240, 790));
        World.Frames(3);
        Assert.Equal(Vector3.zero, skate.dopCamOffset);
    }

    [Fact]
    public void SkateScriptBackKeepsTheFarFootWithoutAnErrorWhenTheNearOneLiftsInTheSameFrame()
    {
        Board<SkateScriptBack>();
        TwoFeet();
        // In one frame the far finger moves and the near one lifts. The far foot's marker stays,
        // and nothing throws.
        Input.SetTouch(1, new Vector2(300, 300));
        Input.LiftTouch(2);
        Assert.DoesNotContain("Exception", World.Log(() => World.Frames(3)));
        Assert.Equal(1, Markers());
    }
}
