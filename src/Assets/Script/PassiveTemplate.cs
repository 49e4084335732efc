/*
 * Serializable data record of integer, flag and text fields plus a stat-modifier list; it stores
 * values and defines no methods.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PassiveTemplate
{
	public int texture;

	public int price;

	public int tp;

	public bool consume_on_pickup;

	public int Vitamins;

	public string TAG = string.Empty;

	public string INFO = string.Empty;

	public string tp_data = string.Empty;

	public List<StatModifier> StatModifiers = new List<StatModifier>();
}
