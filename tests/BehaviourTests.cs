/*
 * Exercises game scripts by building objects in the stub engine, feeding input through EngineHost,
 * stepping frames and asserting on poses, lifetimes and settings. Each test adds components, sets
 * mouse buttons, axes, the mouse position or touches, calls Frame or Frames, and then checks
 * transforms, Unity-null tests or component values. The expected numbers treat one frame as 0.02
 * seconds, so 50 frames make one second and 0.5 s of lifetime ends between frame 20 and frame 30.
 * The stub's Input keeps what was set from frame to frame, so tests set an axis back to zero or
 * clear the touches themselves before waiting for a pose to settle.
 */
using UnityEngine;
using Xunit;

// The cameras: the editor's orbit camera on the mouse and on touches, the camera that jumps to the
// nearest point, the demo camera circling its centre, and a transform dragged by the mouse.
public class CameraBehaviourTests : GameTest
{
	/// <summary>
	/// Passes when the two points are closer than the tolerance, 0.05 by default; the failure
	/// message shows both vectors.
	/// </summary>
	private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
	}

	// where the orbit camera stands: at its distance from the target, looking at it
	private static Vector3 Orbit(float pitch, float yaw, float distance)
	{
		// Assumes the target sits at the origin; for example Orbit(90, 0, d) turns forward into
		// straight down, so the camera stands at (0, d, 0).
		return -(Quaternion.Euler(pitch, yaw, 0) * Vector3.forward * distance);
	}

	[Fact]
	public void OrbitCamTurnsOnTheRightButtonAndZoomsOnTheWheelInTheEditor()
	{
		Transform cam = EditorScene.Build().mainCam;
		EngineHost.Frame();
		// One frame after building, the camera is expected straight above the origin at distance
		// 818.
		Near(new Vector3(0, 818, 0), cam.position);

		EngineHost.SetMouseButton(1, true);
		EngineHost.SetAxis("Mouse X", 1);
		EngineHost.Frames(50);
		EngineHost.SetAxis("Mouse X", 0);
		// Mouse X is set back to zero and 60 frames pass before the check, so the assertion sees
		// the settled pose at pitch 80 and yaw 200.
		EngineHost.Frames(60);
		Near(Orbit(80, 200, 818), cam.position, 0.5f);
		// The camera's forward must be the unit vector from its position back to the origin, that
		// is, looking at the target.
		Near(-cam.position.normalized, cam.forward, 0.01f);

		EngineHost.SetMouseButton(1, false);
		EngineHost.SetAxis("Mouse ScrollWheel", 1);
		EngineHost.Frame();
		// Precision 1 compares to one decimal place: a single frame of wheel +1 takes the distance
		// from 818 to 786.
		Assert.Equal(786, cam.position.magnitude, 1);
		EngineHost.Frames(200);
		// After 200 frames of zooming in the distance is expected to stop at 45, and after 200
		// frames of zooming out at 3000.
		Assert.Equal(45, cam.position.magnitude, 1);
		EngineHost.SetAxis("Mouse ScrollWheel", -1);
		EngineHost.Frames(200);
		Assert.Equal(3000, cam.position.magnitude, 1);
	}

	[Fact]
	public void OrbitCamTurnsOnATouchDragAndADoubleTapZoomsInAndOut()
	{
		// Application.platform is a settable static in the stub, so it is switched before the
		// scene is built and read.
		Application.platform = RuntimePlatform.Android;
		TrackEditor editor = EditorScene.Build();
		Transform cam = editor.mainCam;
		// Caps the orbit distance, so the drag pose is checked at 100 and the double taps toggle
		// between 20 and 100.
		editor.orbitCamScript.maxDistance = 100;
		EngineHost.Frame();

		// the drag starts with a second finger while the first rests, and the first lifts
		EngineHost.SetTouches(new Touch { phase = TouchPhase.Stationary }, new Touch { fingerId = 1, phase = TouchPhase.Began });
		EngineHost.Frame();
		// Five frames of a 5-pixel move, then 60 frames with the finger still, are expected to
		// leave the camera at yaw 100.
		EngineHost.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Moved, deltaPosition = new Vector2(5, 0) });
		EngineHost.Frames(5);
		EngineHost.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Moved });
		EngineHost.Frames(60);
		Near(Orbit(80, 100, 100), cam.position);

		EngineHost.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Ended });
		EngineHost.Frame();
		foreach (float distance in new float[] { 20, 100 })
		{
			// Each pass is a double tap, Began then Ended with tapCount 2, then no touches for 60
			// frames: the first pass expects distance 20, the second 100 again.
			EngineHost.SetTouches(new Touch { phase = TouchPhase.Began, tapCount = 2 });
			EngineHost.Frame();
			EngineHost.SetTouches(new Touch { phase = TouchPhase.Ended, tapCount = 2 });
			EngineHost.Frame();
			EngineHost.SetTouches();
			EngineHost.Frames(60);
			Near(Orbit(80, 100, distance), cam.position);
		}
	}

	[Fact]
	public void CamerasSpertasPutsTheMainCameraAtThePointNearestItsTarget()
	{
		CamerasSpertas spertas = new GameObject("cameras").AddComponent<CamerasSpertas>();
		EngineHost.FillPlaceholders(spertas);
		Vector3[] points = { new Vector3(0, 5, 0), new Vector3(100, 5, 0), new Vector3(0, 5, 100) };
		spertas.Cameras = new GameObject[3];
		for (int i = 0; i < 3; i++)
			(spertas.Cameras[i] = new GameObject("ponto" + i)).transform.position = points[i];

		// Squared distances from (90,0,10) are 8225, 225 and 16225, so point 1 is the nearest;
		// from (10,0,80) they are 6525, 14525 and 525, so point 2 follows.
		spertas.Target.transform.position = new Vector3(90, 0, 10);
		EngineHost.Frame();
		Assert.Equal(points[1], spertas.CameraMain.transform.position);
		spertas.Target.transform.position = new Vector3(10, 0, 80);
		EngineHost.Frame();
		Assert.Equal(points[2], spertas.CameraMain.transform.position);
	}

	[Fact]
	public void DemoRotateCameraCirclesItsCentreUntilStopped()
	{
		// The flag is static and shared by every instance, so it is set before the component
		// exists.
		CFX_Demo_RotateCamera.rotating = true;
		CFX_Demo_RotateCamera rotate = new GameObject("cam").AddComponent<CFX_Demo_RotateCamera>();
		rotate.transform.position = new Vector3(12, 0, 0);
		rotate.rotationCenter = new GameObject("centro").transform;
		rotate.rotationCenter.position = new Vector3(2, 0, 0);

		EngineHost.Frames(50);
		// 50 frames make one second and 30 degrees; a +30 degree turn about world up takes the
		// offset (10,0,0) to (8.66,0,-5), so the camera should be at (10.66,0,-5).
		Vector3 turned = new Vector3(2 + 10 * Mathf.Cos(30 * Mathf.Deg2Rad), 0, -10 * Mathf.Sin(30 * Mathf.Deg2Rad));
		Near(turned, rotate.transform.position);
		Assert.Equal(30, rotate.transform.eulerAngles.y, 1);
		CFX_Demo_RotateCamera.rotating = false;
		EngineHost.Frames(10);
		// With the flag cleared, ten more frames must leave the camera where it was.
		Near(turned, rotate.transform.position);
		// Restores the static flag, which outlives this test.
		CFX_Demo_RotateCamera.rotating = true;
	}

	[Fact]
	public void DragTransformKeepsItsGrabOffsetUnderTheMouseWhileTheButtonIsHeld()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		Camera camera = cam.GetComponent<Camera>();
		GameObject box = new GameObject("caixa", typeof(DragTransform));
		box.transform.position = new Vector3(0, 0, 10);

		// The stub's screen is 1024 by 768, so (532,384) is 20 pixels right of the centre where
		// the box at depth 10 is expected to appear.
		EngineHost.SetMousePosition(new Vector3(532, 384, 0));
		EngineHost.SetMouseButton(0, true);
		EngineHost.Frame();
		box.SendMessage("OnMouseDown");
		EngineHost.SetMousePosition(new Vector3(700, 300, 0));
		EngineHost.Frame();
		// The 20-pixel grab offset is kept: the mouse at (700,300) puts the box at (680,300),
		// still at depth 10.
		Near(new Vector3(680, 300, 10), camera.WorldToScreenPoint(box.transform.position), 0.01f);

		EngineHost.SetMouseButton(0, false);
		EngineHost.SetMousePosition(new Vector3(100, 100, 0));
		EngineHost.Frames(3);
		// After the button is released, moving the mouse must not move the box.
		Near(new Vector3(680, 300, 10), camera.WorldToScreenPoint(box.transform.position), 0.01f);
	}
}

// What moves: Spin, the rate rotators, the scrolling backgrounds, the arcade car and the effect
// demos' random directions.
public class MotionBehaviourTests : GameTest
{
	[Fact]
	public void SpinTurnsByItsAngleOverItsTimeThenStartsAgain()
	{
		Spin spin = new GameObject("helice").AddComponent<Spin>();
		spin.transform.rotation = Quaternion.Euler(0, 30, 0);
		spin.vel = 1;
		spin.temp = 1.01f;
		spin.angle = 90;

		EngineHost.Frames(25);
		// Expects 90 degrees per second from yaw 30: 25 frames (0.5 s) give 75 and 50 frames (1.0
		// s) give 120.
		Assert.Equal(75, spin.transform.eulerAngles.y, 1);
		EngineHost.Frames(25);
		Assert.Equal(120, spin.transform.eulerAngles.y, 1);
		EngineHost.Frames(10);
		// The 1.01 s limit is passed at frame 51 (1.02 s), the turn restarts from 30, and the 9
		// remaining frames add 0.18 s, which is 16.2 degrees.
		Assert.Equal(30 + 90 * 0.18f, spin.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void RotacionaTurnsByItsRatePerStepAndAutoRotatePerSecond()
	{
		Rotaciona rotaciona = new GameObject("moeda").AddComponent<Rotaciona>();
		rotaciona.velocidade = new Vector3(0, 3, 0);
		CFX_AutoRotate auto = new GameObject("brilho").AddComponent<CFX_AutoRotate>();
		auto.rotation = new Vector3(0, 90, 0);
		auto.transform.rotation = Quaternion.Euler(0, 0, 90);
		auto.space = Space.World;

		EngineHost.Frames(10);
		// Three degrees per frame for ten frames gives 30, so the rate is per frame, not per
		// second.
		Assert.Equal(30, rotaciona.transform.eulerAngles.y, 2);
		// Euler(0,0,90) turns up into world left; 90 degrees per second about world y for 0.2 s
		// adds 18 degrees.
		Assert.True(Vector3.Distance(Quaternion.Euler(0, 18, 0) * Vector3.left, auto.transform.up) < 1e-4f);
	}

	[Fact]
	public void AnimFundoScrollsBothBackgroundsLeftAndWrapsEachBack()
	{
		AnimFundo anim = new GameObject("fundo").AddComponent<AnimFundo>();
		EngineHost.FillPlaceholders(anim);
		anim.velocidade = 10;
		anim.fundo1.transform.position = new Vector3(4000, 5, 1);
		anim.fundo2.transform.position = new Vector3(3700, 5, 2);

		EngineHost.Frames(3);
		// Ten units per frame: three frames move each background 30 to the left, with y and z
		// untouched.
		Assert.Equal(new Vector3(3970, 5, 1), anim.fundo1.transform.position);
		Assert.Equal(new Vector3(3670, 5, 2), anim.fundo2.transform.position);
		EngineHost.Frame();
		Assert.Equal(new Vector3(3960, 5, 1), anim.fundo1.transform.position);
		// On the fourth frame fundo1 steps on to 3960 while fundo2 is expected to jump from 3670
		// to 4290.
		Assert.Equal(new Vector3(4290, 5, 2), anim.fundo2.transform.position);
	}

	[Fact]
	public void ArcadeCarPushesAlongItsOwnForwardAndTurnsAboutUp()
	{
		GameObject car = new GameObject("carro", typeof(Rigidbody));
		ArcadeCar arcade = car.AddComponent<ArcadeCar>();
		arcade.torque = 50;
		// Yaw 90 turns the car's forward into world +x, so the push must show on x only.
		car.transform.rotation = Quaternion.Euler(0, 90, 0);

		EngineHost.SetAxis("Vertical", 1);
		EngineHost.SetAxis("Horizontal", -1);
		EngineHost.Frame();
		Assert.True(Vector3.Distance(new Vector3(2, 0, 0), car.rigidbody.velocity) < 1e-4f);
		Assert.Equal(new Vector3(0, -1, 0), car.rigidbody.angularVelocity);
		EngineHost.SetAxis("Vertical", -1);
		EngineHost.Frame();
		// One frame of reverse input is expected to cancel the forward push exactly.
		Assert.True(car.rigidbody.velocity.magnitude < 1e-4f);
	}

	[Fact]
	public void DemoRandomDirectionsStayWithinTheirBounds()
	{
		// Twenty rounds give the random choices room to stray outside their bounds.
		for (int i = 0; i < 20; i++)
		{
			CFX_Demo_RandomDir dir = new GameObject("faisca").AddComponent<CFX_Demo_RandomDir>();
			dir.min = new Vector3(10, 0, 0);
			dir.max = new Vector3(20, 360, 0);
			CFX_Demo_RandomDirectionTranslate move = new GameObject("tiro").AddComponent<CFX_Demo_RandomDirectionTranslate>();
			move.baseDir = Vector3.up;
			move.gravity = true;
			EngineHost.Frames(10);

			Vector3 e = dir.transform.eulerAngles;
			Assert.InRange(e.x, 9.99f, 20.01f);
			Assert.InRange(e.y, 0, 360);
			// DeltaAngle folds 360 into 0, so z counts as zero either way.
			Assert.Equal(0, Mathf.DeltaAngle(0, e.z), 3);
			Vector3 p = move.transform.position;
			Assert.Equal(0, p.x);
			// Ten frames at (30 - 9.81) times 0.02 each give a height of about 4.038.
			Assert.Equal(10 * (30 - 9.81f) * 0.02f, p.y, 3);
			Assert.InRange(p.z, 0, 10 * 30 * 0.02f + 1e-3f);
		}
	}
}

// What goes away or stays: DieAfter, the car ticket across a level load, the effects that end
// with their particles or children, the one-frame emission pause, a clip's speed and the motion
// vectors material.
public class LifetimeBehaviourTests : GameTest
{
	[Fact]
	public void DieAfterDestroysItsObjectAfterItsTime()
	{
		GameObject go = new GameObject("fumaca");
		go.AddComponent<DieAfter>().temp = 0.5f;
		EngineHost.Frames(20);
		// 20 frames are 0.4 s, still under the 0.5 s lifetime; by 30 frames (0.6 s) the object
		// must be Unity-null.
		Assert.True(go);
		EngineHost.Frames(10);
		Assert.False(go);
	}

	[Fact]
	public void CarTicketSurvivesALevelLoadWithItsChoices()
	{
		CarTicket ticket = new GameObject("ticket").AddComponent<CarTicket>();
		ticket.Chassi = 3;
		GameObject garage = new GameObject("garagem");
		EngineHost.Frame();
		Application.LoadLevel("Pista");
		EngineHost.Frame();

		// The garage, which nothing keeps, must be gone after the load, while the ticket is found
		// again still holding Chassi 3.
		Assert.False(garage);
		Assert.Equal(3, ((CarTicket)Object.FindObjectOfType(typeof(CarTicket))).Chassi);
		Assert.Equal("Pista", Application.loadedLevelName);
	}

	[Fact]
	public void AutoDestructShurikenDestroysOrDeactivatesOnceItsParticlesDie()
	{
		GameObject[] fx = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			fx[i] = new GameObject("explosao" + i, typeof(ParticleSystem));
			fx[i].particleSystem.Play();
			fx[i].AddComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = i == 1;
		}
		EngineHost.Frames(30);
		Assert.True(fx[0] && fx[0].active && fx[1].active);

		foreach (GameObject go in fx) go.particleSystem.Stop();
		// After Stop, 26 frames must see the first effect destroyed and the second only
		// deactivated.
		EngineHost.Frames(26);
		Assert.False(fx[0]);
		Assert.True(fx[1] && !fx[1].active);

		fx[1].SetActiveRecursively(true);
		EngineHost.Frames(10);
		Assert.True(fx[1].active);
		EngineHost.Frames(20);
		// Reactivated, the second effect stays active for 10 frames and is deactivated again
		// within 20 more.
		Assert.True(fx[1] && !fx[1].active);
	}

	[Fact]
	public void AutodestructWhenNoChildrenGoesAfterItsLastChild()
	{
		GameObject holder = new GameObject("efeitos", typeof(CFX_AutodestructWhenNoChildren));
		GameObject[] kids = { new GameObject("a"), new GameObject("b") };
		// The stub's parent setter keeps each child's world pose.
		foreach (GameObject kid in kids) kid.transform.parent = holder.transform;

		Object.Destroy(kids[0]);
		EngineHost.Frames(3);
		Assert.True(holder);
		Object.Destroy(kids[1]);
		// Destroying the first child leaves the holder; within two frames of losing its last child
		// the holder must be gone.
		EngineHost.Frames(2);
		Assert.False(holder);
	}

	[Fact]
	public void ShurikenThreadFixHoldsEmissionOffForOneFrameThenPlays()
	{
		GameObject root = new GameObject("fogo", typeof(ParticleSystem));
		new GameObject("fagulhas", typeof(ParticleSystem)).transform.parent = root.transform;
		// Collected before the fix is added, so both the root's and the child's systems are
		// checked.
		ParticleSystem[] systems = root.GetComponentsInChildren<ParticleSystem>();

		root.AddComponent<CFX_ShurikenThreadFix>();
		// Right after AddComponent, both systems must have emission off and not be playing.
		foreach (ParticleSystem ps in systems) Assert.False(ps.enableEmission || ps.isPlaying);
		EngineHost.Frame();
		foreach (ParticleSystem ps in systems) Assert.True(ps.enableEmission && ps.isPlaying);
	}

	[Fact]
	public void AnimationTimeSetsItsClipsSpeed()
	{
		GameObject go = new GameObject("bandeira", typeof(Animation));
		AnimationTime time = go.AddComponent<AnimationTime>();
		time.name = "tremula";
		time.speedy = 0.25f;
		EngineHost.Frame();
		// The clip is looked up as "tremula", so the speed of 0.25 must reach that state.
		Assert.Equal(0.25f, go.animation["tremula"].speed);
	}

	[Fact]
	public void MotionVectorMaterialUsesTheMotionVectorsShader()
	{
		Material material = MotionVectorMaterialFactory.NewMaterial();
		Assert.Equal("Hidden/Motion Vectors", material.shader.name);
		// Two new materials must share one shader instance.
		Assert.Same(material.shader, MotionVectorMaterialFactory.NewMaterial().shader);
	}
}
