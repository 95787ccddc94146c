/*
 * Serializable pairing of a mass skin with a name and material.
 */
using System;

using UnityEngine;

[Serializable]
public class MassMaterial
{
	
	public string Name;
	public MassSkin skin;
	public UnityEngine.Material material;
	
}
