// Stands in for the UniAndroidPermission plug-in (UniAndroidPermission, AndroidPermission): a plain
// state holder. Nothing is permitted until granted; a request is recorded and, with no user to ask,
// answers nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidPermission
{
	WRITE_EXTERNAL_STORAGE
}

public class UniAndroidPermission : MonoBehaviour
{
	static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();

	/// <summary>Stand-in: the permissions asked for so far.</summary>
	public static readonly List<AndroidPermission> Requested = new List<AndroidPermission>();

	public static bool IsPermitted(AndroidPermission permission) { return granted.Contains(permission); }

	public static void RequestPremission(AndroidPermission permission, Action onAllow, Action onDeny) { Requested.Add(permission); }

	/// <summary>Stand-in: the user has allowed permission.</summary>
	public static void Grant(AndroidPermission permission) { granted.Add(permission); }
}
