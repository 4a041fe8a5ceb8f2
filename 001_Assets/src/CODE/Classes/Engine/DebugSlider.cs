/*
 * Mirrors a UISlider's value into a label with two decimals, e.g. 0.5 shows as "0.50".
 */
using UnityEngine;


public class DebugSlider : MonoBehaviour {
	
	public UILabel label;
	
	private UISlider slider;

	void Start () {
		slider = GetComponent<UISlider>();
	}
	
	public void OnValueChange(){
		if (slider && label)
		{
			label.text = slider.value.ToString("f2");
		}
	}
}
