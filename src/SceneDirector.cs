/*
 * Keeps an ordered list of slides and steps through them when a click ray hits an object named
 * "nextButton" or "backButton". Each step points the main camera's FlyCam at the chosen slide and
 * plays a sound. The slide's description is then shown in the TextMesh under the main camera, and
 * each button is hidden when it would move past either end. Start also turns off every camera and
 * AudioListener except the viewer camera found by name. The three speed properties are read by
 * FlyCamUserControl.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent( typeof(AudioSource))]
public class SceneDirector : MonoBehaviour {
	
	[SerializeField] private float ZoomMaxSpeed;
	[SerializeField] private float ZoomFactor;
	[SerializeField] private float RotateFactor;
    public float zoomMaxSpeed
    {
        get {return this.ZoomMaxSpeed;}
        set {this.ZoomMaxSpeed = value;}
    }
    public float zoomFactor
    {
    	get {return this.ZoomFactor;}
    	set {this.ZoomFactor = value;}
    }
    public float rotateFactor
    {
    	get {return this.RotateFactor;}
    	set {this.RotateFactor = value;}
    }
	[System.Serializable]
	public class Slide
	{
		public GameObject slide;
		public string description;
	}
	
	public List<Slide> slides;
		
	private FlyCam autoCam=null;
	private Camera cam;
	private GameObject currentSlide;
	private GameObject slide;
	
	/// <summary>
	/// After each click both indices hold the same value, clamped to the range 0 to slides.Count -
	/// 1.
	/// </summary>
	public int nextSlide = 0;
	public int currentSlideNumber = 0;
	
	private TextMesh descriptionTextMesh;
	
	private GameObject nextBtn;
	private GameObject backBtn;
	
	public AudioClip slideSound;
	
	public bool singleSlideMode = false;
	
	public void Awake()
	{
	
	}
		
	void Start() {
		cam = Camera.main;
		
		// The list must have an element at currentSlideNumber, so an empty list makes Start throw.
		slide = slides[currentSlideNumber].slide;
		nextSlide = currentSlideNumber;
		
		SetMainCameraSlide(slide);
		
		//Get the text mesh for the description
		descriptionTextMesh = cam.GetComponentInChildren<TextMesh>();
		
		nextBtn = GameObject.Find("nextButton");
		backBtn = GameObject.Find("backButton");
		
		audio.clip = slideSound;
		
		foreach (Camera c in Camera.allCameras) {
			
			if(c.name != "LorvevioViewerCamera")
			{
				c.enabled = false;
			}
			
		}
		
		// FindObjectsOfTypeAll also returns inactive objects, so their listeners are turned off as
		// well.
		foreach(AudioListener al in Resources.FindObjectsOfTypeAll(typeof(AudioListener)))
		{
			if(al.name != "LorvevioViewerCamera")
			{
				al.enabled = false;
			}
		}

		UpdateDescription();
	}
	
	private void SetMainCameraSlide(GameObject slide)
	{
		autoCam = cam.GetComponent("FlyCam") as FlyCam;
		
		autoCam.target = slide;
	}
	
	private void ClickNextSlide()
	{	
		nextSlide++;
	
		
		// At the last slide, Next re-targets the same object. FlyCam sees no change of target and
		// does not fly again.
		if(nextSlide >= slides.Count)
			nextSlide = slides.Count-1;
		
		slide = slides[nextSlide].slide;
		SetMainCameraSlide(slide);
		currentSlideNumber = nextSlide;
	}
	
	private void ClickBackSlide()
	{
		nextSlide--;
		
		if(nextSlide < 0)
			nextSlide = 0;
		
		slide = slides[nextSlide].slide;	
			
		SetMainCameraSlide(slide);
		currentSlideNumber = nextSlide;
	}
	
	private void UpdateDescription()
	{
		descriptionTextMesh.text = slides[currentSlideNumber].description;
	}
	
	private void ResetSlide()
	{
		// Makes FlyCam start a new flight to the current target even though the target has not
		// changed.
		autoCam.resetTarget = true;
	}
	
	private void UpdateButtons()
	{
		// With a single slide, Count - 1 equals 0, so this first branch hides Next and shows Back.
		if(nextSlide == slides.Count-1)
		{
			nextBtn.SetActive(false);
			backBtn.SetActive(true);
		}
		else if(nextSlide == 0)
		{
			nextBtn.SetActive(true);
			backBtn.SetActive(false);
		}
		else
		{
			nextBtn.SetActive(true);
			backBtn.SetActive(true);
		}
	}
	
	private void PlaySlideSound()
	{
		audio.Play();
	}
	
	
	
	// Update is called once per frame
	public void Update () {
		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = cam.camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit))
			{
				if(hit.transform.name == "nextButton")
				{
					ClickNextSlide();
					PlaySlideSound();
				}
				else if(hit.transform.name == "backButton")
				{
					ClickBackSlide();
					PlaySlideSound();
				}
				else if(hit.transform.name == "Description")
				{
					
				}
				
				// This runs for any object the ray hits, not only the buttons, so the text and
				// buttons are refreshed on every click that lands on something.
				UpdateDescription();
				UpdateButtons();
			}
		}
	}
	
	
	
}
