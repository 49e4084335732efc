using System.Collections.Generic;

//Items picked at random in proportion to their weights.
public class WeightedList<T>
{
	public List<T> Objs = new List<T>();
	public List<float> Weights = new List<float>();

	public int Count
	{
		get { return Objs.Count; }
	}

	public void Add(T item, float weight)
	{
		Objs.Add(item);
		Weights.Add(weight);
	}

	public bool Contains(T item)
	{
		return Objs.Contains(item);
	}

	public bool Remove(T item)
	{
		int i = Objs.IndexOf(item);
		if (i < 0)
		{
			return false;
		}
		Objs.RemoveAt(i);
		Weights.RemoveAt(i);
		return true;
	}

	//A pick in proportion to the weights (an even pick when none is above 0); default(T) when empty.
	//With removePicked the picked item leaves the list.
	public T GetRandomWeighted(bool removePicked = false)
	{
		if (Objs.Count == 0)
		{
			return default(T);
		}
		float total = 0f;
		foreach (float w in Weights)
		{
			if (w > 0f) total += w;
		}
		int picked = -1;
		if (total > 0f)
		{
			float roll = UnityEngine.Random.Range(0f, total);
			for (int i = 0; i < Objs.Count; i++)
			{
				if (Weights[i] <= 0f) continue;
				picked = i;
				if (roll < Weights[i]) break;
				roll -= Weights[i];
			}
		}
		else
		{
			picked = UnityEngine.Random.Range(0, Objs.Count);
		}
		T item = Objs[picked];
		if (removePicked)
		{
			Objs.RemoveAt(picked);
			Weights.RemoveAt(picked);
		}
		return item;
	}
}
