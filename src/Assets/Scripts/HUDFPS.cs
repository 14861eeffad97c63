using UnityEngine;
using TMPro;

public class HUDFPS : MonoBehaviour
{
	// Attach this to an object with a text field to make a frames/second indicator.
	//
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.
	public float updateInterval = 0.5F;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	public TMP_Text FPSText;

	
	void  Start()
	{
		timeleft = updateInterval;  
		// The counter only exists in test mode.
		if(!GameModel.isTestMode){
			Destroy(gameObject);
		}
	}
	
	void  Update()
	{
		// Average of per-frame FPS, not frames divided by time, so an interval holding 5.5 frames
		// still reads correctly. Each frame adds timeScale/deltaTime, e.g. deltaTime 0.02 at
		// timeScale 1 adds 50.
		timeleft -= Time.deltaTime;
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			FPSText.text = format;
			
			// Each interval restarts from the full length.
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
