// Stand-in for NGUI 2.x NGUITools (PlaySound) and BetterList<T> (a growable array with public buffer and size).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static AudioSource source;

	/// <summary>Plays a UI sound on a shared AudioSource (kept across levels); returns it, or null when nothing plays.</summary>
	public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }
	public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f) return null;
		if (source == null)
		{
			source = new GameObject("NGUI Sound").AddComponent<AudioSource>();
			UnityEngine.Object.DontDestroyOnLoad(source.gameObject);
		}
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}
}

public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer;
	public int size;

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length) Array.Resize(ref buffer, Math.Max(32, size * 2));
		buffer[size++] = item;
	}

	public bool Contains(T item) { return IndexOf(item) >= 0; }
	public int IndexOf(T item) { return buffer == null ? -1 : Array.IndexOf(buffer, item, 0, size); }

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= size) return;
		Array.Copy(buffer, index + 1, buffer, index, size - index - 1);
		buffer[--size] = default(T);
	}

	public void Clear() { if (buffer != null) Array.Clear(buffer, 0, size); size = 0; }
	public T[] ToArray() { T[] a = new T[size]; if (size > 0) Array.Copy(buffer, a, size); return a; }
	public void Sort(Comparison<T> comparer) { if (size > 1) Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer)); }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
