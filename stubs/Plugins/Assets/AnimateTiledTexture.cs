// Stand-in for the community script AnimateTiledTexture: shows one frame (_sprite) of a sheet of _columns x _rows
// frames by setting the texture offset and scale of the object's material.
using UnityEngine;

public class AnimateTiledTexture : MonoBehaviour
{
	public int _columns = 8;
	public int _rows = 8;
	public int _sprite;
	public bool _newMaterialInstance;

	/// <summary>Points the material at frame _sprite (frames run left to right, top to bottom).</summary>
	public void ApplyOffset()
	{
		if (renderer == null) return;
		Material m = _newMaterialInstance ? renderer.material : renderer.sharedMaterial;
		if (m == null) return;
		Vector2 size = new Vector2(1f / _columns, 1f / _rows);
		m.SetTextureScale("_MainTex", size);
		m.SetTextureOffset("_MainTex", new Vector2((_sprite % _columns) * size.x, 1f - (_sprite / _columns % _rows + 1) * size.y));
	}

	/// <summary>Uses material (a copy of it when newInstance) from now on.</summary>
	public void ChangeMaterial(Material material, bool newInstance)
	{
		_newMaterialInstance = newInstance;
		if (renderer != null) renderer.sharedMaterial = newInstance ? new Material(material) : material;
	}
}
