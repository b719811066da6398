/*
 * Drives one floating combo label that is destroyed one second after Awake. Each frame it moves
 * the label up. Once it is more than 6 units from its start, it fades the text toward fully
 * transparent.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboControl : MonoBehaviour {
	
	private Text comboText;

	private Vector3 startPosition;

	private Color startColor;
	private Color transparentColor;

	private float t;

	void Awake()
	{
		this.comboText = GetComponent<Text>();
		// Lifetime is fixed here regardless of movement or fade progress.
		Destroy(this.gameObject, 1f);
	}

	// Use this for initialization
	void Start () {
		startPosition = transform.position;
		startColor = comboText.color;
		transparentColor = comboText.color;
		transparentColor.a = 0;
	}
	
	public void SetComboNumber(int comboNumber)
	{
		comboText.text = comboNumber + " COMBO";
	}

	// Update is called once per frame
	void Update () {
		// The step is 2 units per frame, not per second, so the speed depends on frame rate.
		transform.Translate(0, 2, 0);
		//move out out camera
		if(Vector3.Distance(startPosition, transform.position) > 6)
		{
			// t grows by 0.7 per second. The nested SmoothStep eases the fade more strongly at
			// both ends than a single SmoothStep would.
			t += 0.7f * Time.deltaTime;
			comboText.color = Color.Lerp(startColor, transparentColor,
			                           Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, t)));
		}else if(Vector3.Distance(startPosition, transform.position) > 20)
			Destroy(this.gameObject);
	}
}
