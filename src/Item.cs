/*
 * Base item component holding category, weight and value; its label is parsed from the object's
 * name, and LoadPrefab instantiates an item stored under Resources by category and label.
 */
using UnityEngine;
using System;
using System.Text;

public class Item : MonoBehaviour
{
	public ItemCategory category;
	public float Weight;
	public int value;

	public ItemLabels Label
	{
		get
		{
			// Instantiated copies get "(Clone)" appended to their name, which is stripped first,
			// so "X(Clone)" parses as X; Enum.Parse throws if the name matches no label.
			if (name.Length > 7 && name.Substring(name.Length - 7) == "(Clone)")
				return (ItemLabels)Enum.Parse(typeof(ItemLabels), name.Substring(0, name.Length - 7));
			return (ItemLabels)Enum.Parse(typeof(ItemLabels), name);
		}
	}

	public virtual string EffectValueText()
	{
		return "NA";
	}

	public static GameObject LoadPrefab(ItemCategory category, ItemLabels label)
	{
		StringBuilder sb = new StringBuilder();
		// Resource path is the lowercase category name, a slash, then the label name unchanged.
		sb.Append(Enum.GetName(typeof(ItemCategory), category).ToLower());
		sb.Append("/");
		sb.Append(Enum.GetName(typeof(ItemLabels), label));
		if (Resources.Load(sb.ToString()) == null)
		{
			Debug.LogError(sb.ToString() + "== null");
		}
		return (GameObject.Instantiate(Resources.Load(sb.ToString())) as GameObject);
	}
}
