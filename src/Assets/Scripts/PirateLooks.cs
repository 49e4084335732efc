/*
 * Describes a pirate's appearance as a gender plus an index and colour for face, hair, shirt,
 * jacket and one accessory. The indices point into the asset lists on Engine.instance.Equips, so
 * that engine object must exist before any Cycle or Randomize call. The Cycle methods step one
 * index forward or back and wrap at the list ends, using the female face and hair lists when
 * Gender is Female. RandomizeLooks rolls every index and most colours at once.
 */
using UnityEngine;

public class PirateLooks
{
	public enum Genders {Male, Female}
	
	public Genders Gender;
	
	public int FaceIndex;
	public Color FaceColor;
	
	public int HairIndex;
	public Color HairColor;
	
	public int ShirtIndex;
	public Color ShirtColor;
	
	public int JacketIndex;
	public Color JacketColor;
	
	public int Accessory1Index;
	public Color Accessory1Color;
	
	/// <summary>
	/// Every slot starts at index 0 in white, so a new look shows the first asset of each list
	/// until it is cycled or randomized.
	/// </summary>
	public PirateLooks(Genders Gender)
	{
		this.FaceIndex = 0;
		this.FaceColor = Color.white;
		
		this.HairIndex = 0;
		this.HairColor = Color.white;
		
		this.ShirtIndex = 0;
		this.ShirtColor = Color.white;
		
		this.JacketIndex = 0;
		this.JacketColor = Color.white;
		
		this.Accessory1Index = 0;
		this.Accessory1Color = Color.white;
		
		this.Gender = Gender;
	}
	
	/// <summary>
	/// Reverse steps down and wraps below 0 to the last entry; forward steps up and wraps to 0 at
	/// Count. Example with 3 faces: index 2 forward becomes 3 and wraps to 0, while index 0 reverse
	/// becomes -1 and wraps to 2.
	/// </summary>
	public void CycleFaces(bool reverse)
	{
		if(reverse)
		{
			FaceIndex--;
			
			if(FaceIndex < 0)
			{
				if(this.Gender == Genders.Female)
					FaceIndex = Engine.instance.Equips.Face_Female.Count - 1;
				else
					FaceIndex = Engine.instance.Equips.Face.Count - 1;
			}
		}
		else
		{
			FaceIndex++;
			
			if(this.Gender == Genders.Female)
			{
				if(FaceIndex >= Engine.instance.Equips.Face_Female.Count)
				{
					FaceIndex = 0;
				}
			}
			else
			{
				if(FaceIndex >= Engine.instance.Equips.Face.Count)
				{
					FaceIndex = 0;
				}
			}
		}
	}
	
	public void CycleHairs(bool reverse)
	{
		if(reverse)
		{
			HairIndex--;
			
			if(HairIndex < 0)
			{
				if(this.Gender == Genders.Female)
					HairIndex = Engine.instance.Equips.Hair_Female.Count - 1;
				else
					HairIndex = Engine.instance.Equips.Hair.Count - 1;
			}
		}
		else
		{
			HairIndex++;
			
			if(this.Gender == Genders.Female)
			{
				if(HairIndex >= Engine.instance.Equips.Hair_Female.Count)
				{
					HairIndex = 0;
				}
			}
			else
			{
				if(HairIndex >= Engine.instance.Equips.Hair.Count)
				{
					HairIndex = 0;
				}
			}
		}
	}
	
	public void CycleShirts(bool reverse)
	{
		if(reverse)
		{
			ShirtIndex--;
			
			if(ShirtIndex < 0)
			{
				ShirtIndex = Engine.instance.Equips.Shirt.Count - 1;
			}
		}
		else
		{
			ShirtIndex++;
			
			if(ShirtIndex >= Engine.instance.Equips.Shirt.Count)
			{
				// Shirts share one list for both genders. Forward wrap lands on 1 for Female and 0
				// for Male, so forward cycling never brings a female look back to shirt 0, though
				// reverse cycling and RandomizeLooks still can.
				if(this.Gender == Genders.Female)
					ShirtIndex = 1;
				else
					ShirtIndex = 0;
			}
		}
	}
	
	public void CycleJackets(bool reverse)
	{
		if(reverse)
		{
			JacketIndex--;
			
			if(JacketIndex < 0)
			{
				JacketIndex = Engine.instance.Equips.Jacket.Count - 1;
			}
		}
		else
		{
			JacketIndex++;
			
			if(JacketIndex >= Engine.instance.Equips.Jacket.Count)
			{
				JacketIndex = 0;
			}
		}
	}
	
	public void CycleAccessories(bool reverse)
	{
		if(reverse)
		{
			Accessory1Index--;
			
			if(Accessory1Index < 0)
			{
				Accessory1Index = Engine.instance.Equips.Acc1.Count - 1;
			}
		}
		else
		{
			Accessory1Index++;
			
			if(Accessory1Index >= Engine.instance.Equips.Acc1.Count)
			{
				Accessory1Index = 0;
			}
		}
	}
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so each index falls in 0..Count-1.
	/// The face colour stays white, while hair, shirt, jacket and accessory colours get a hue drawn
	/// from 0 to 360 with the other two arguments fixed at 1.
	/// </summary>
	public void RandomizeLooks()
	{
		if(Gender == Genders.Female)
		{
			FaceIndex = Random.Range(0,Engine.instance.Equips.Face_Female.Count);
			FaceColor = Color.white;
		}
		else
		{
			FaceIndex = Random.Range(0,Engine.instance.Equips.Face.Count);
			FaceColor = Color.white;
		}
		
		if(Gender == Genders.Female)
		{
			HairIndex = Random.Range(0,Engine.instance.Equips.Hair_Female.Count);
			HairColor = ColorHSV.GetRandomColor(Random.Range(0f,360f),1,1);
		}
		else
		{
			HairIndex = Random.Range(0,Engine.instance.Equips.Hair.Count);
			HairColor = ColorHSV.GetRandomColor(Random.Range(0f,360f),1,1);
		}
		
		ShirtIndex = Random.Range(0,Engine.instance.Equips.Shirt.Count);
		ShirtColor = ColorHSV.GetRandomColor(Random.Range(0f,360f),1,1);
		
		JacketIndex = Random.Range(0,Engine.instance.Equips.Jacket.Count);
		JacketColor = ColorHSV.GetRandomColor(Random.Range(0f,360f),1,1);
		
		Accessory1Index = Random.Range(0,Engine.instance.Equips.Acc1.Count);
		Accessory1Color = ColorHSV.GetRandomColor(Random.Range(0f,360f),1,1);
	}
	
	public Color RandomColor(){
		return ColorHSV.GetRandomColor(Random.Range(0f,360f),1,1);
	}
	
	private static PirateLooks GenerateRandomLooks()
	{
		// A coin flip picks Male or Female before any index is rolled, because RandomizeLooks
		// reads Gender to choose the face and hair lists.
		PirateLooks newLooks = new PirateLooks((PirateLooks.Genders)(Engine.instance.CoinFlip() ? (int)PirateLooks.Genders.Male : (int)PirateLooks.Genders.Female));
		newLooks.RandomizeLooks();
		
		return newLooks;
	}
}
