/*
 * Provides a lazily created singleton with replay entry points for recording, preview, discard and
 * a dynamic press, plus an AutoRecording flag that stores whatever value is set.
 */
using UnityEngine;

public class ReplayManager
{
	private static ReplayManager _instance;

	public ReplayManager(){
		Trace.Log("NEW REPLAY MANAGER");
	}

	public static ReplayManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ReplayManager();
			}
			return _instance;
		}
	}

	public void DynamicPress(){
		
	}

	public bool AutoRecording {
		get;
		set;
	}

	public void StartRecording(){
		
	}

	public void StopRecording(){
		
	}

	public void Preview(){
		
	}

    public void Discard(){
		
	}
}
