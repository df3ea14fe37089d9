/*
 * Result code passed to the video callback: success or failure.
 */
using UnityEngine;

public enum CallBackStatus
{
	SUCCEED = 0,
	FAILURE = 1
}
