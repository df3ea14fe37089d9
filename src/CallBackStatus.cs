using UnityEngine;

/// <summary>
/// ButtonCanvas treats every status other than SUCCEED as a failed video.
/// </summary>
public enum CallBackStatus : int
{
	SUCCEED = 0,
	FAILURE = 1
}
