using UnityEngine;

// Manages the timer dialog for gate unlocking
public class GateUnlockTimer : MonoBehaviour 
{
	public UILabel daysLabel;
	public UILabel hoursLabel;
	public UILabel minutesLabel;
	
	private bool isActive;	
	
	public bool IsActive
	{
		get { return isActive; }
		set 
		{
			// Visibility follows the flag by activating or deactivating the whole GameObject.
			isActive = value;
			if(isActive)
				Show();
			else
				Hide();
		}
	}

	void Hide()
	{
		gameObject.SetActive( false );
	}
	
	void Show()
	{
		gameObject.SetActive( true );
	}
	
	public void UpdateText(long secondsRemaining)
	{		
		// Offset by the time needed to reach a minute in case the time falls within the minute
		// remaining, which is not enough to unlock a gate
	    secondsRemaining += 60;
		
		long secondsInADay = 86400;
		long secondsInAnHour = 3600;
		long secondsInAMinute = 60;
		
		long days = secondsRemaining / secondsInADay;
		daysLabel.text = days.ToString();
		
		long reminderOfDays = secondsRemaining - (days * secondsInADay);
		long hours = reminderOfDays / secondsInAnHour;
		hoursLabel.text = hours.ToString();
		
		// Equal to reminderOfDays minus whole hours. Example: 90061 s becomes 90121, giving 1 d,
		// then 3721 giving 1 h, then 121 giving 2 m.
		long reminderOfHours = secondsRemaining - (days * secondsInADay) - (hours * secondsInAnHour);
		long minutes = reminderOfHours / secondsInAMinute;
		minutesLabel.text = minutes.ToString();
		
		Debug.Log("UpdateText(" + secondsRemaining.ToString() + ") converted to: " +
		            days.ToString() + " days, " + 
		            hours.ToString() + " hours, " + 
		            minutes.ToString() + " minutes. " +
		            "ACTUAL SECONDS:" + (secondsRemaining - secondsInAMinute).ToString());
	}
}
