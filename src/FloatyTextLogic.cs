/*
 * Lets the user click organs of a body model to highlight them and show their name and
 * description. Awake builds a lookup table from mesh object names to display labels and texts,
 * then finds the two TextMesh objects that show them. Start copies this object's tag to all its
 * descendants, so a ray that hits any child mesh passes the "Body" tag check whenever this object
 * carries that tag. In Update a button press selects the hit organ at once by setting its
 * material's "_RimOn" float to 1. A release that stayed within 10 pixels of the press clears the
 * selection when the ray finds another object or nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloatyTextLogic : MonoBehaviour {

	/// <summary>
	/// Searched linearly by exact object name; if two entries share a gameName, the later one wins,
	/// because the lookups keep overwriting their result.
	/// </summary>
	List<BodyPart> bodyParts = new List<BodyPart>();
	
	private string mouthDes = "The first part of the digestive system, \nwhere food enters the body. \nChewing and salivary enzymes in the mouth \nare the beginning of the digestive process.";
	private string pharynxDes = "A passageway leading from the mouth \nand nose to the esophagus and larynx. \nThe pharynx permits the passage of swallowed \nsolids and liquids into the esophagus \nand conducts air to and from the trachea \nduring respiration.";
	private string bileDuctDes = "The bile duct is long tube-like structure \nthat connects the liver to the intestine. \nThe bile from the liver is transported \nto the intestine by the bile duct.";
	private string largeIntestineDes = "After passing through the small intestine, \nfood passes into the large intestine. \nIt has three parts: the cecum, colon, and rectum.  \nIt removes water and any remaining absorbable \nnutrients from the food before \nsending the indigestible matter to the rectum.";
	private string appendixDes = "A narrow pouch of tissue extending from \nthe inferior end of the cecum. \nThe submucosa of the appendix contains \nmany masses of lymphoid tissue";
	private string gallBladderDes = "A small, sac-like organ that aids in fat digestion \nand concentrates bile produced by the liver. \nDuring storage in the gallbladder, bile becomes \nmore concentrated which increases its potency \nand intensifies its effect on fats.";
	private string liverDes = "A large organ located above \nand in front of the stomach. \nIt filters toxins from the blood, regulates blood sugar, \nand produces bile (which breaks down fats).";
	private string smallIntestineDes = "After being in the stomach, \nfood enters the small intestine. \nIt has three parts: the Duodenum, \nJejunum, and Ileum. \nIt functions in the chemical digestion of food \nand absorption of nutrients into your blood.";
	private string stomachDes = "The stomach's primary role is \nto act as a temporary container for food. \nWhile food is in the stomach, \nit is churned and mixed with gastric juices \nto form chyme.";
	private string esophagusDes = "The long tube between the pharynx \nand the stomach. \nIt uses rhythmic muscle movements \n(called peristalsis) to push food \ndown the esophageal tube.";
	private string pancreasDes = "The pancreas is a dual-function gland, \nhaving features of both exocrine \nand endocrine glands. \nAs an exocrine gland, \nit secretes digestive enzymes that \nassist the digestion of carbohydrates, \nfats and protein in the small intestine. \nAs an endocrine gland, it secretes hormones \n(insulin, glucagon, and somatostatin) \nthat control the level of sugar in the blood. ";
	
	
	private TextMesh cameraText;
	private TextMesh descriptionText;
	
	private GameObject lastHit;
	private Vector3 mouseDown;
	private Vector3 mouseUp;
	private Vector3 mouseDiff;
	
	private FlyCam cam;
	
	private SceneDirector director;
	
	/// <summary>
	/// gameName must equal the hit transform's name exactly, full prefix included, or the organ
	/// shows empty text.
	/// </summary>
	public class BodyPart
	{
		public string gameName;
		public string textName;
		public string description;
		public BodyPart(string gn, string tn, string des)
		{
			gameName = gn;
			textName = tn;
			description = des;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		CreateBodyDictionary();
		
		// GameObject.Find returns null when no object has this name, so GetComponent here would
		// throw and the scene needs all four named objects.
		cameraText = GameObject.Find("3DText").GetComponent<TextMesh>();
		
		descriptionText = GameObject.Find("Organ Description").GetComponent<TextMesh>();
	
		cam = GameObject.Find("LorvevioViewerCamera").GetComponent<FlyCam>();
		
		director = GameObject.Find("Director").GetComponent<SceneDirector>();
	}
	
	void Start()
	{
		// GetComponentsInChildren also returns this object's own transform, so the root is
		// rewritten with its own tag.
		foreach (Transform child in this.transform.GetComponentsInChildren<Transform>()) {
    
			child.tag = this.transform.tag;
			
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The release branch runs before the press branch, so mouseDown here still holds the
		// position of the earlier press.
		if(Input.GetButtonUp("Fire1")) {
			mouseUp = Input.mousePosition;
			
			mouseDiff = mouseDown-mouseUp;
			
			
			// A drag counts when either axis moved more than 10 pixels. Press at (100,100) and
			// release at (106,95) gives (-6,5), a click. Release at (120,100) gives x = -20, a
			// drag, which keeps the selection so the camera can be orbited without losing it.
			if(mouseDiff.x > 10 || mouseDiff.x < -10 || mouseDiff.y > 10 || mouseDiff.y < -10)
			{
				//do nothing
			}
			else
			{
				if (lastHit) {
					Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
					RaycastHit hit;
					// The ray reaches 100 units and uses the camera's culling mask as its layer
					// mask, so only layers that camera draws can be hit.
					if (Physics.Raycast (ray, out hit, 100, Camera.main.cullingMask)) {
						// Names are compared, not objects, so a hit on any object with the same
						// name keeps the selection, while a hit on an untagged object clears it.
						if (hit.transform.name != lastHit.transform.name) {
							
							Update3DText (string.Empty);
							lastHit.renderer.material.SetFloat ("_RimOn", 0);
							lastHit = null;
						}
					} else {
						//last hit is set but nothing was selected
						
						Update3DText (string.Empty);
						lastHit.renderer.material.SetFloat ("_RimOn", 0);
						lastHit = null;
					}
				}
			}
		}
		
		if(Input.GetButtonDown ("Fire1")) {
			mouseDown = Input.mousePosition;
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			// Without the "Body" tag a press leaves the current selection alone. Only the release
			// handling above can clear it.
			if (Physics.Raycast(ray, out hit, 100, Camera.main.cullingMask) && hit.transform.tag == "Body") {
				// The old highlight is removed first so that only one organ is rimmed at a time.
				if (lastHit)
					lastHit.renderer.material.SetFloat ("_RimOn", 0);

				// Names missing from the table set both texts to empty strings, so the organ is
				// still highlighted but has no label.
				Update3DText(hit.transform.name);
				
				hit.transform.renderer.material.SetFloat ("_RimOn", 1);
				lastHit = hit.transform.gameObject;
			}
		}
	}
	
	
	private void Update3DText(string name)
	{
		cameraText.text = NameToLabel(name);
		
		descriptionText.text = NameToDescription(name);
	}
	
	/// <summary>
	/// Returns the label of the last matching entry, or an empty string when none matches.
	/// </summary>
	private string NameToLabel(string text)
	{
		string name = string.Empty;
		
		foreach(BodyPart bp in bodyParts)
		{
			if(bp.gameName == text)
			{
				name = bp.textName;
			}
		}
		
		return name;
	}
	
	private string NameToDescription(string text)
	{
		string description = string.Empty;
		
		foreach(BodyPart bp in bodyParts)
		{
			if(bp.gameName == text)
			{
				description = bp.description;
			}
		}
		
		return description;
	}
	
	/// <summary>
	/// Each entry pairs the exact mesh object name with the label and the description shown when
	/// that mesh is picked.
	/// </summary>
	private void CreateBodyDictionary()
	{
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Mouth_Geo", "Mouth", mouthDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Pharynx", "Pharynx", pharynxDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Bileduct_Geo", "Bile Duct", bileDuctDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Large_Intestine_Geo", "Large Intestine", largeIntestineDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Appendix_Geo", "Appendix", appendixDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Gall_Bladder_Geo", "Gall Baldder", gallBladderDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Liver_Geo", "Liver", liverDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Small_Intestine_Geo", "Small Intestine", smallIntestineDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Stomach_Geo", "Stomach", stomachDes));	
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Digestive_Esophagus", "Esophagus", esophagusDes));
		bodyParts.Add(new BodyPart("plastic_boy_digestive:plastic_boy_male_interals:Endocrine_Pancreas_Geo", "Pancreas", pancreasDes));
	}
	
}
