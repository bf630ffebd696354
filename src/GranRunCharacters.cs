using System;
using UnityEngine;

/// <summary>
/// The costumes, in carousel order, as the scene sets them. A costume with no price is owned from
/// the start; a special costume can't be bought with coins and stays locked. What is owned and
/// which costume is worn are saved in PlayerData.
/// </summary>
public class GranRunCharacters : MonoBehaviour
{
	[Serializable]
	public class CharacterData
	{
		public string Name;
		public string Description;
		public GameObject ObjectData;
		public UISprite UnlockedSprite;
		public int Price;
		public bool Special;

		public void Deactivate()
		{
			NGUITools.SetActive(ObjectData, false);
		}
	}

	public CharacterData[] Characters;

	public GameObject[] GetOrderedCharacters()
	{
		return Array.ConvertAll(Characters, charData => charData.ObjectData);
	}

	public void Deactivate()
	{
		foreach (CharacterData charData in Characters)
			charData.Deactivate();
	}

	public CharacterData GetCharacterDataForPrefab(GameObject prefab)
	{
		return Array.Find(Characters, charData => charData.ObjectData == prefab);
	}

	public bool IsCharacterLocked(GameObject prefab)
	{
		CharacterData charData = GetCharacterDataForPrefab(prefab);
		return charData.Special || (charData.Price > 0 && PlayerData.GetIntSecure(OwnedKey(prefab)) == 0);
	}

	public bool IsSpecialCostume(GameObject prefab)
	{
		return GetCharacterDataForPrefab(prefab).Special;
	}

	public int GetPriceForPrefab(GameObject prefab)
	{
		return GetCharacterDataForPrefab(prefab).Price;
	}

	public void UnlockSkinAndSelect(GameObject prefab)
	{
		PlayerData.SetIntSecure(OwnedKey(prefab), 1);
		UpdateSkinForSelectedPrefab(prefab);
	}

	/// <summary>
	/// Wears the costume and saves.
	/// </summary>
	public void UpdateSkinForSelectedPrefab(GameObject prefab)
	{
		PlayerData.SetIntSecure("PlayerSkin", Array.IndexOf(GetOrderedCharacters(), prefab));
		PlayerData.SaveAll();
	}

	public GameObject GetPrefabForCurrentPlayerSkin()
	{
		return Characters[PlayerData.GetIntSecure("PlayerSkin")].ObjectData;
	}

	string OwnedKey(GameObject prefab)
	{
		return "CostumeOwned" + Array.IndexOf(GetOrderedCharacters(), prefab);
	}
}
