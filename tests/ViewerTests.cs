/*
 * Drives a fresh Host per test through its text commands, then reads the scene's objects and
 * components to check slide navigation, camera flights, drag orbits, scroll and pinch zoom, and
 * organ picking. Screen points are pixels from the bottom-left of the fixed 640 by 480 screen.
 * Several expected values are worked out from the camera's field of view and the host's settings
 * rather than copied from a run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its scene in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example's scene as a user drives it; screen points are those the README gives.</summary>
public abstract class ViewerTest
{
	protected Host host;

	/// <summary>The scene after its first flight, framing the body model.</summary>
	protected Host Framed(bool android = false)
	{
		host = new Host(android);
		// 200 frames at the fixed 0.02 s step are 4 seconds of scene time.
		host.Do("wait 200");
		return host;
	}

	protected void Click(float x, float y)
	{
		// Two commands, so the press edge falls on one frame and the release edge on the next.
		host.Do($"down {x} {y}");
		host.Do($"up {x} {y}");
	}

	protected void Drag(float x, float y, float toX)
	{
		host.Do($"down {x} {y}");
		host.Do($"drag {toX} {y}");
		host.Do($"up {toX} {y}");
	}

	protected SceneDirector Director => host.Director.GetComponent<SceneDirector>();
	protected FlyCam FlyCam => host.Viewer.GetComponent<FlyCam>();
	protected Transform Cam => host.Viewer.transform;
	/// <summary>
	/// The clamp keeps Acos defined when rounding pushes the cosine just past 1 or -1.
	/// </summary>
	protected static float Angle(Vector3 a, Vector3 b) =>
		System.MathF.Acos(System.Math.Clamp((a.x * b.x + a.y * b.y + a.z * b.z) / a.magnitude / b.magnitude, -1, 1)) * Mathf.Rad2Deg;
	protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
		Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
	protected float Rim(string organ) =>
		host.Body.transform.Find(Host.OrganPrefix + organ).renderer.material.GetFloat("_RimOn");
}

public class SlideTourTests : ViewerTest
{
	[Fact]
	public void NextButtonShowsTheNextSlideWithSoundAndRetargetsTheCamera()
	{
		Framed();
		Assert.False(host.FrontView.camera.enabled);
		Assert.False(host.FrontView.GetComponent<AudioListener>().enabled);
		Assert.True(host.Viewer.GetComponent<AudioListener>().enabled);
		Assert.False(host.Director.GetComponent<AudioSource>().isPlaying);

		Click(445, 136);

		Assert.Equal(Director.slides[1].description, host.Description.text);
		AudioSource sound = host.Director.GetComponent<AudioSource>();
		Assert.True(sound.isPlaying);
		Assert.Same(Director.slideSound, sound.clip);
		Assert.Same(host.FrontView, FlyCam.target);
		Assert.True(FlyCam.isFlying);
	}

	[Fact]
	public void NeitherEndWrapsAndTheButtonsFollowTheSlide()
	{
		Framed();
		Click(600, 300);
		Assert.True(host.NextButton.activeSelf && host.BackButton.activeSelf);

		Click(195, 136);
		Assert.Equal(0, Director.currentSlideNumber);
		Assert.True(host.NextButton.activeSelf);
		Assert.False(host.BackButton.activeSelf);

		Click(445, 136);
		host.Do("wait 160");
		// The next button again: it sits at (0.6, -0.5, 2) in the viewer's space, which at fov 60
		// lands on (445, 136) but at the front view's fov 40 on (518, 75); e.g. x: 0.3 / (tan 20°
		// · 4/3) ≈ 0.62, and (0.62 + 1) / 2 · 640 ≈ 518.
		Click(518, 75);
		Assert.Equal(2, Director.currentSlideNumber);
		Assert.False(host.NextButton.activeSelf);
		Assert.True(host.BackButton.activeSelf);

		host.Do("wait 160");
		Click(445, 136);
		Assert.Equal(2, Director.currentSlideNumber);
		Assert.Same(host.SideView, FlyCam.target);
	}
}

public class FlightTests : ViewerTest
{
	[Fact]
	public void FlightToAPresetViewEndsAtItsCameraPose()
	{
		Framed();
		Click(445, 136);
		host.Do("wait 100");
		Assert.True(FlyCam.isFlying);
		host.Do("wait 60");

		Assert.False(FlyCam.isFlying);
		Near(host.FrontView.transform.position, Cam.position);
		Near(host.FrontView.transform.forward, Cam.forward);
		Assert.Equal(40, host.Viewer.camera.fieldOfView, 3);
		Assert.Equal(~(1 << 8), host.Viewer.camera.cullingMask);
	}

	[Fact]
	public void PlainTargetIsFramedByItsBoundsAndTheMoveSoundFollowsTheSpeed()
	{
		host = new Host(false);
		Vector3 start = Cam.position;
		Renderer[] organs = host.Body.transform.GetComponentsInChildren<Renderer>();
		Bounds bounds = organs[0].bounds;
		foreach (Renderer r in organs)
			bounds.Encapsulate(r.bounds);
		// Half the diagonal of the organs' joint box over the sine of 0.66 of the 60 degree field
		// of view, 39.6 degrees; the camera should end that far from the box centre, on the line
		// back toward where it started.
		float distance = bounds.size.magnitude / 2 / Mathf.Sin(60 * Mathf.Deg2Rad * 0.66f);
		Vector3 expected = bounds.center - (bounds.center - start).normalized * distance;

		host.Do("wait 100");
		float volumeInFlight = host.Viewer.GetComponent<AudioSource>().volume;
		host.Do("wait 200");

		Near(expected, Cam.position);
		Near((bounds.center - expected).normalized, Cam.forward);
		Assert.Equal(60, host.Viewer.camera.fieldOfView, 3);
		Assert.InRange(volumeInFlight, 0.15f, 0.2f);
		Assert.InRange(host.Viewer.GetComponent<AudioSource>().volume, 0, 0.005f);
	}
}

public class DragTests : ViewerTest
{
	[Fact]
	public void DragOrbitsTheBodyModelKeepingTheDistance()
	{
		Framed();
		Vector3 forward = Cam.forward;
		float distance = Cam.position.magnitude;

		Drag(400, 300, 450);

		Assert.Equal(distance, Cam.position.magnitude, 3);
		// 50 pixels times the rotateFactor of 0.2 gives 10 degrees.
		Assert.Equal(50 * 0.2f, Angle(forward, Cam.forward), 1);
	}

	[Fact]
	public void NoMoveWhileFlyingAndTheSideViewTurnsAboutItsRotationTarget()
	{
		host = new Host(false);
		host.Do("wait 50");
		host.Do("down 400 300");
		host.Do("drag 450 300");
		Vector3 dragged = Cam.position;
		host = new Host(false);
		// 50 frames plus the down and drag frames make 52, so matching positions show the drag did
		// nothing while the camera was still flying.
		host.Do("wait 52");
		Near(Cam.position, dragged);

		Framed();
		Click(445, 136);
		host.Do("wait 160");
		Click(518, 75);
		host.Do("wait 160");
		Vector3 pivot = host.RotationTarget.transform.position;
		Assert.Equal(6, host.SideView.GetComponent<SlideCam>().rotateDist, 3);
		Vector3 forward = Cam.forward, before = Cam.position;

		Drag(400, 300, 450);

		Assert.Equal(6, Vector3.Distance(pivot, Cam.position), 3);
		// Two points 10 degrees apart on a circle of radius 6 are 2 · 6 · sin 5°, about 1.05 units
		// apart.
		Assert.Equal(2 * 6 * Mathf.Sin(5 * Mathf.Deg2Rad), Vector3.Distance(before, Cam.position), 3);
		Assert.Equal(10, Angle(forward, Cam.forward), 1);
	}
}

public class ZoomTests : ViewerTest
{
	[Fact]
	public void ScrollMovesAlongForwardScaledByTheDistanceToWhatIsAhead()
	{
		Framed();
		Vector3 before = Cam.position, forward = Cam.forward;
		// The screen centre looks at the small intestine's front face, at z = -0.3; the bounds
		// measure 2 x 2.6 x 0.8, each side plus the near clip plane 0.3.
		float hitDistance = (-0.3f - before.z) / forward.z;
		float avgSize = (2.3f + 2.9f + 1.1f) / 3;

		host.Do("scroll 0.1");

		// The scroll times the distance ahead, over the mean padded side, times zoomFactor 2.
		Near(before + forward * (0.1f * hitDistance / avgSize * 2), Cam.position);
	}

	[Fact]
	public void ScrollIsClampedToTheMaxSpeedAndAPinchZoomsByItsDirection()
	{
		Framed(android: true);
		Vector3 before = Cam.position;
		host.Do("scroll 5");
		// A scroll of 5 is capped at zoomMaxSpeed 1 times zoomFactor 2, so the camera moves 2
		// units.
		Assert.Equal(1 * 2, Vector3.Distance(before, Cam.position), 3);

		// Scrolling back undoes the move; the first touch only records where the fingers are,
		// since a delta needs an earlier position.
		host.Do("scroll -5");
		host.Do("touch 300 200 340 200");
		before = Cam.position;
		// The fingers spread from 40 to 60 pixels apart and the camera moves straight along its
		// forward; closing them again moves it straight back.
		host.Do("touch 290 200 350 200");
		Assert.Equal(0, Angle(Cam.forward, Cam.position - before), 1);
		before = Cam.position;
		host.Do("touch 300 200 340 200");
		Assert.Equal(180, Angle(Cam.forward, Cam.position - before), 1);
	}
}

public class OrganPickTests : ViewerTest
{
	[Fact]
	public void PressOnAnOrganRimsItAndShowsItsLabelAndDescription()
	{
		Framed();
		// Host tags only Body itself, so the organs' Body tags were set during the frames.
		Assert.All(host.Body.transform.GetComponentsInChildren<Transform>(), t => Assert.Equal("Body", t.tag));

		Click(196, 382);
		// The first click picks the stomach; picking the liver then leaves the stomach without its
		// rim.
		Click(395, 425);

		Assert.Equal(1, Rim("Digestive_Liver_Geo"));
		Assert.Equal(0, Rim("Digestive_Stomach_Geo"));
		Assert.Equal("Liver", host.Label.text);
		Assert.StartsWith("A large organ located above", host.OrganDescription.text);

		Click(435, 299);
		Assert.Equal("Pancreas", host.Label.text);
		Assert.Contains("As an endocrine gland, it secretes hormones", host.OrganDescription.text);
	}

	[Fact]
	public void ClickOnEmptyScreenClearsADragDoesNotAndTheFrontViewHidesTheLiver()
	{
		Framed();
		Click(196, 382);
		Click(600, 300);
		Assert.Equal("", host.Label.text);
		Assert.Equal("", host.OrganDescription.text);
		Assert.Equal(0, Rim("Digestive_Stomach_Geo"));

		Click(196, 382);
		// A press and release with a 12 pixel move between them keeps the stomach picked, unlike
		// the plain click on the same empty spot above.
		Drag(600, 300, 612);
		Assert.Equal("Stomach", host.Label.text);
		Assert.Equal(1, Rim("Digestive_Stomach_Geo"));

		Click(445, 136);
		host.Do("wait 160");
		// In the front view the viewer leaves layer 8 out, so a press over the liver doesn't pick
		// it and the label is left empty.
		host.Do("down 379 299");
		Assert.Equal(0, Rim("Digestive_Liver_Geo"));
		Assert.Equal("", host.Label.text);
	}
}
