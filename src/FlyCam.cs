/*
 * Flies the camera over three seconds from its current pose to a target. If the target has a
 * Camera, the flight ends at that camera's position, rotation, field of view and culling mask.
 * Otherwise it ends at a point that frames the bounds of the target's renderers. Assigning a
 * different target, or setting resetTarget, starts a new flight on the next Update. isFlying tells
 * FlyCamUserControl to ignore input during a flight. A looping clip's volume follows the camera's
 * smoothed speed.
 */
using UnityEngine;

//camera fly between target and default view
public class FlyCam : MonoBehaviour {
	public GameObject target=null;
	public bool isFlying;
	public bool resetTarget;
	
	public AudioClip moveLoop;
	
	private GameObject currentTarget=null;
	
	//fly
	private float startFov;
	private float endFov;
	private float defaultFov;
	
	private Bounds bounds;
	
	private Vector3 startPos;
	private Vector3 endPos;
	private Quaternion startRot;
	private Quaternion endRot;
	private float startTime;
	private float endTime;
	/// <summary>
	/// This value multiplies the field of view in radians when the framing distance is computed, so
	/// lower values move the camera further out.
	/// </summary>
	private float frameScale=0.66f;
	
	private float dampedVelocity = 0;
	private float currentCameraVelocity = 0;
	
	private int cullMask;
	private int defaultCull;
	
	//init
	void Start () {
	resetTarget = false;
	bounds=new Bounds(Vector3.zero,Vector3.zero);
		startPos=endPos=transform.position;
		startRot=endRot=transform.rotation;
		defaultFov=startFov=endFov=camera.fieldOfView;
		defaultCull = camera.cullingMask;
		
		audio.clip = moveLoop;
		audio.volume = 0.0f;
		audio.Play();

		// At -1, Fly's test t <= endTime fails because Time.time is never negative, so nothing
		// moves until UpdateTarget sets real times.
		startTime=endTime=-1;
	}
	
	
	//lerp 
	void Update (){
		UpdateTarget();
		Fly();
		DampVolume();
	}
	
	void DampVolume()
	{
		float damperMax = 2.0f;
		// Speed is capped at 2 and smoothed over about 0.3 seconds, so the volume (0.1 times
		// speed) never exceeds 0.2.
		dampedVelocity = Mathf.SmoothDamp(dampedVelocity, Mathf.Min(camera.velocity.magnitude, damperMax), ref currentCameraVelocity, 0.3f);
		audio.volume = dampedVelocity * 0.1f;
	}
	
	public float SmootherStep (float t)
	{
	    // Computes 6t^5 - 15t^4 + 10t^3, which maps 0 to 0, 0.5 to 0.5 and 1 to 1 with a flat
	    // start and end. For example, t = 0.25 gives about 0.104.
	    return t * t * t * (t * (6f * t - 15f) + 10f);
	}
	
	private void CalcBounds(GameObject g){
		var renderers=new System.Collections.Generic.List<Renderer>();
		foreach(Renderer r in g.GetComponentsInChildren(typeof(Renderer)))
			renderers.Add(r);
		if(renderers.Count>0){
			// The box starts as a point at the first renderer's pivot, so that pivot is always
			// inside it. With no renderers, the bounds from the previous call are kept.
			bounds.center=renderers[0].transform.position;
			bounds.size=Vector3.zero;
			foreach (Renderer r in renderers) {
				bounds.Encapsulate (r.bounds);
			}
		}
	}
	
	private void UpdateTarget(){
		if(currentTarget!=target||resetTarget==true){
			currentTarget=target;
					if (target.camera) {
				startPos=transform.position;
				startRot=transform.rotation;
				startFov=camera.fieldOfView;
				
				endPos=target.transform.position;
				endRot=target.transform.rotation;
				endFov=target.camera.fieldOfView;
				cullMask = target.camera.cullingMask;
				startTime = Time.time;
				endTime = Time.time + 3;
					
			} else {
				startPos=transform.position;
				startRot=transform.rotation;
				startFov=camera.fieldOfView;

				cullMask = defaultCull;
				CalcBounds(target);
				
				// The camera is turned toward the bounds centre only to obtain the forward
				// direction used below. The start rotation is put back afterwards so the flight
				// begins from the current view.
				transform.LookAt(bounds.center);
				
				// Converts the vertical field of view to a horizontal one. With 60° and a 16:9
				// aspect, tan(30°) × 1.778 ≈ 1.026, giving about 91.5°. The minimum of the two
				// then picks the narrower axis, so portrait screens frame by width.
				float horzFov = 2*Mathf.Atan(Mathf.Tan(defaultFov*Mathf.Deg2Rad/2)*camera.aspect)*Mathf.Rad2Deg;
				
				float fov = Mathf.Min(defaultFov, horzFov);
				
				// Half the box diagonal divided by the sine of fov × frameScale in radians. A
				// diagonal of 2 at 60° gives 1 / sin(39.6°) ≈ 1.57 units back from the centre.
				float distance = bounds.size.magnitude/2/Mathf.Sin(fov*Mathf.Deg2Rad*frameScale);
				
				endPos=bounds.center-transform.TransformDirection(Vector3.forward)*distance;
				endRot=Quaternion.LookRotation(transform.forward, Vector3.up);
				endFov=defaultFov;
				
				transform.rotation=startRot;
				
				startTime = Time.time;
				endTime = Time.time + 3;
				
			}
			
			resetTarget = false;
		}
	}
	private void Fly(){
		float t = Time.time;
		if(t <= endTime) {
			isFlying = true;
			float lerpHelper = SmootherStep ((t - startTime) / (endTime - startTime)); 
			// Skips the frame where t equals startTime, so the pose and culling mask change only
			// once the flight is under way.
			if (lerpHelper > 0) {
				transform.position=startPos*(1-lerpHelper)+endPos*lerpHelper;
				transform.rotation=Quaternion.Slerp(startRot, endRot, lerpHelper);
				camera.fieldOfView=startFov*(1-lerpHelper)+endFov*lerpHelper;
				camera.cullingMask = cullMask;
			}
		} else {
			isFlying = false;
		}
	}
}
