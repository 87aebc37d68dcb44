/*
 * Turns mouse drags and one-finger touches into camera orbit or look-around, and turns the scroll
 * wheel and two-finger pinches into movement along the camera's forward axis. Speed factors are
 * read once in Start from the SceneDirector on the object named "Director". While FlyCam reports
 * isFlying, input changes nothing. The zooming flag stops a drag from starting during a pinch or
 * scroll.
 */
using UnityEngine;

[RequireComponent(typeof(FlyCam))]
public class FlyCamUserControl : MonoBehaviour {
	
	private float zoomMaxSpeed;
	private float zoomFactor;
	private float rotateFactor;
	
	private FlyCam flyCam;
	
	private bool dragging;
	private bool zooming;
	private Vector3 lastSelectPosition;
	private Vector3 selectDelta;
	/// <summary>
	/// Set only on Android and iPhone players, where touch input is read in addition to the mouse.
	/// </summary>
	private bool touchy;
	private float lastDist;
	private Vector3 worldSelectPosition=Vector3.zero;
	private Vector3 worldLastSelectPosition=Vector3.zero;
	private Vector3 dragStartVector;
	private Vector3 dragDeltaVector;
	private Quaternion dragOriginQuaternion;
	private Vector3 dragOriginPosition;
	private Bounds bounds;
	
	private GameObject director;
	// Use this for initialization
	void Start () {
		flyCam=GetComponent<FlyCam>();
		
		//mobile does not support mouse buttons
		if(Application.platform==RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			touchy=true;
		
		dragging=false;
		
		director = GameObject.Find("Director");
		zoomMaxSpeed = director.GetComponent<SceneDirector>().zoomMaxSpeed;
		zoomFactor = director.GetComponent<SceneDirector>().zoomFactor;
		rotateFactor = director.GetComponent<SceneDirector>().rotateFactor;
	}
	
	
	/// <summary>
	/// The first call of a drag records the starting pose and screen point. Each later call resets
	/// the camera to that pose and applies the whole offset since the start, so the rotation is
	/// absolute from the drag origin, not accumulated per frame.
	/// </summary>
	private void Move(Vector3 selectPosition){
		if(dragging==false){
			dragging=true;
			lastSelectPosition=selectPosition;
			dragStartVector = camera.ScreenPointToRay (selectPosition).direction;
			dragOriginQuaternion=transform.rotation;
			dragOriginPosition=transform.position;
		}
		
		if(flyCam.isFlying==false){
			transform.position=dragOriginPosition;
			transform.rotation=dragOriginQuaternion;

			selectDelta=selectPosition-lastSelectPosition;
			if(flyCam.target&&!flyCam.target.GetComponent<Camera>()){
				//rotateAround
				Vector3 deltaAngles = new Vector3(-selectDelta.y,selectDelta.x,0);
				// Press at (200,300) and move to (230,290): the delta is (30,-10), the axis comes
				// from (10,30,0), and the angle is about 31.6 × rotateFactor degrees around the
				// target.
				transform.RotateAround(flyCam.target.transform.position,transform.rotation*deltaAngles.normalized,deltaAngles.magnitude*rotateFactor);
			}else if(flyCam.target&&flyCam.target.GetComponent<SlideCam>()){
				//rotateAround
				Transform rotTarget = flyCam.target.transform.Find("RotationTarget");
				Vector3 deltaAngles = new Vector3(-selectDelta.y,selectDelta.x,0);
				transform.RotateAround(rotTarget.position,transform.rotation*deltaAngles.normalized,deltaAngles.magnitude*rotateFactor);
			}
			else{
				// Look-around mode turns the view by the change in the ray direction under the
				// pointer since the drag started.
				dragDeltaVector = camera.ScreenPointToRay (selectPosition).direction - dragStartVector;
				transform.rotation = Quaternion.LookRotation(transform.forward - dragDeltaVector, transform.up);
			}
		}
	}
	
	
	private void Zoom(float zoomAmount){
		zooming=true;
		if(flyCam.isFlying==false&&(flyCam.target.GetComponent<Camera>())==false){
			CalcBounds(flyCam.target);
			// The near clip distance is added on each axis, which keeps the average size above
			// zero even for flat or empty bounds.
			Vector3 size = bounds.size + new Vector3(camera.nearClipPlane,camera.nearClipPlane,camera.nearClipPlane);
			float avgSize = (size.x + size.y + size.z) / 3;
			Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f,0.5f, 0));
			RaycastHit hit;
			float distanceToSlide = 0;
			if ( Physics.Raycast( ray, out hit ) ) {
				distanceToSlide = hit.distance;
				Debug.DrawLine(ray.origin, hit.point);
			} else {
				// With nothing under the screen centre, a distance of 1 is used.
				distanceToSlide = 1;
			}
			
			//if close then decrease speed
			
			zoomAmount *= (distanceToSlide/avgSize);

			
			if (zoomAmount > zoomMaxSpeed)
			{
				zoomAmount = zoomMaxSpeed;
			}
			else if (zoomAmount < -zoomMaxSpeed)
			{
				zoomAmount = -zoomMaxSpeed;
			}
			
			transform.position+=zoomAmount*zoomFactor*transform.forward;
		}
		
		// When the target has a Camera, the step is applied without distance scaling or clamping.
		if(flyCam.isFlying==false&&(flyCam.target.GetComponent<Camera>())==true){
			transform.position+=zoomAmount*zoomFactor*transform.forward;
		}
	}
	
	private void CalcBounds(GameObject g){
			var renderers=new System.Collections.Generic.List<Renderer>();
			foreach(Renderer r in g.GetComponentsInChildren(typeof(Renderer)))
				renderers.Add(r);
			if(renderers.Count>0){
				bounds.center=renderers[0].transform.position;
				bounds.size=Vector3.zero;
				foreach (Renderer r in renderers) {
					bounds.Encapsulate (r.bounds);
				}
			}
		}
	
	
	// Update is called once per frame
	void Update () {
		if(touchy) {
			if(Input.touchCount>1){
				// A second finger marks zooming before the drag test, so a pinch never also
				// rotates the camera.
				zooming=true;
			}	
		}
		if (Input.GetMouseButton(0) && (zooming == false)){ 
			Move(Input.mousePosition);
		}else if(touchy && (zooming == false) && (Input.touchCount==1) && (Input.GetTouch(0).phase==TouchPhase.Moved)){
			Move(Input.GetTouch(0).position);
		}else {
			// Any frame without drag input ends the drag, so the next drag records a fresh origin
			// from the current pose.
			dragging = false;
		}

		
		if(touchy&&Input.touchCount>1&&((Input.GetTouch(0).phase==TouchPhase.Moved)||(Input.GetTouch(1).phase==TouchPhase.Moved))){
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			float dist = Vector2.Distance (touchZero.position, touchOne.position);
			
			float zoomAmount = 0f;
			

			if (dist > lastDist)
			{
			    // The amount is how far apart the two fingers' per-frame movements are, times
			    // frame time. Its sign depends on whether the fingers spread or closed compared
			    // with the previous pinch frame.
			    zoomAmount =  Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * Time.deltaTime;
			}
			else
			{
			    zoomAmount = -Vector2.Distance(touchZero.deltaPosition, touchOne.deltaPosition) * Time.deltaTime;
			}
			
			Zoom(zoomAmount);
			
			
			lastDist = dist;
		} else if (Input.GetAxis ("Mouse ScrollWheel") != 0.0f) {
			Zoom (Input.GetAxis ("Mouse ScrollWheel"));
		}else{
			// Clearing zooming only when neither a pinch nor a scroll is active lets dragging
			// resume on the next frame.
			zooming = false;
		}
	}
}
