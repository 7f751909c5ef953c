/*
 * Treats a LayerMask as a set with bit n for layer n. LayerMask is a struct, so each method
 * returns a new mask and the receiver is left unchanged.
 */
using UnityEngine;

/// <summary>
/// Layer mask edits by layer index.
/// </summary>
public static class LayerMaskExtensions
{
	public static LayerMask AddLayer(this LayerMask mask, int layerIndex)
	{
		// Layer 11 (Layers.kidInteraction) sets bit value 2048.
		return mask | (1 << layerIndex);
	}

	public static LayerMask RemoveLayer(this LayerMask mask, int layerIndex)
	{
		return mask & ~(1 << layerIndex);
	}

	public static bool IncludesLayer(this LayerMask mask, int layerIndex)
	{
		return (mask & (1 << layerIndex)) != 0;
	}
}
