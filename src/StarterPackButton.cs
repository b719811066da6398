using UnityEngine;
using UnityEngine.UI;

public class StarterPackButton : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
