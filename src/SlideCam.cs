using UnityEngine;

public class SlideCam : MonoBehaviour 
{
	public Transform rotateTarget;
	public float rotateDist;
	
	// Use this for initialization
	void Start () 
	{
		// Read once at Start; moving rotateTarget later does not update it.
		rotateDist = Vector3.Distance(transform.position, rotateTarget.position);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
