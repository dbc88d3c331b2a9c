/*
 * Enumerates prefab object kinds: root, skinned mesh, not specified and old.
 */
using UnityEngine;
using DeepThought;

public enum PrefabLabObjectType
{
	Root,
	SkinnedMesh,
	NotSpecified,
	Old
}
