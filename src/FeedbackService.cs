/*
 * Static shortcut that returns FeedbackManager.Instance to callers of this class.
 */
using UnityEngine;

public class FeedbackService 
{
	public static FeedbackManager Manager 
	{
		get { return FeedbackManager.Instance; }        
	}
}
