using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// EngineLoop.Reset stands for a restart of the program, but the game's static fields (its
/// singletons, their flags) live on in the test process. Their values as the program starts are
/// noted before any test runs and put back at every reset, so no test depends on the ones before it.
/// </summary>
static class Restart
{
	[ModuleInitializer]
	internal static void NoteStartValues()
	{
		var start = new List<(FieldInfo field, object value)>();
		foreach (System.Type type in typeof(GameManager).Assembly.GetTypes())
		{
			if (type.ContainsGenericParameters) continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!field.IsLiteral && !field.IsInitOnly && !field.Name.Contains("<"))
					start.Add((field, field.GetValue(null)));
		}
		EngineLoop.Resetting += () => {
			foreach ((FieldInfo field, object value) in start) field.SetValue(null, value);
		};
	}
}
