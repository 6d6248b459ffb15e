// Stand-in for UnityEngine.LayerMask: a bit mask of layers, with one fixed table of the layer names
// the game uses (Default 0 and the game's own layers 8 to 15).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[8] = "Players";
			names[9] = "Enemies";
			names[10] = "Bullets";
			names[11] = "Obstacles";
			names[12] = "Destructibles";
			names[13] = "Doodads";
			names[14] = "Rooms";
			names[15] = "Traps";
		}

		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		/// <summary>The layer's number, or -1 for a name not in the table.</summary>
		public static int NameToLayer(string layerName)
		{
			return System.Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
